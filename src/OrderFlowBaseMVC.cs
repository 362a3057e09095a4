#region Using declarations
using SharpDX;
using SharpDX.Direct2D1;
#endregion
namespace TelreVan
{
}
