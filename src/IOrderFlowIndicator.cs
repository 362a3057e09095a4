/*
 * Order-flow calculation settings shared by tick indicators that derive from it.
 */
namespace TelreVan
{
    public interface IOrderFlowIndicator : ITickIndicator
    {
        OrderflowCalculationMode OrderflowCalculationMode { get; set; }
        OrderFlowOrderType OrderType { get; set; }
        bool ReconstructTape { get; set; }
        OrderflowApplyMode OrderflowApplyMode { get; set; }
        IcebergAlgo IcebergAlgo { get; set; }
        int FuzzyTimeFilter { get; set; }
    }
}
