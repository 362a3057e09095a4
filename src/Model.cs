/*
 * Ties a Data source to a collection of model items. An incoming market event first goes to the
 * data unless IsExternalData is set. Then, in a suitable state, the subclass turns it into a list
 * of affected items, and each of them is updated and redrawn. Build replays every stored data item
 * from scratch, and attribute recalculation pushes results to each item's view and then to the
 * whole view. The subscriber list is guarded by a single lock object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;

namespace TelreVan
{
	#region Model
	// =========================================================================
	/// <summary>
	/// Process data events
	/// 
	///		Model.OnDataEvent -> Data.OnDataEvent
	///		Model -> ProcessDataEvent -> IModelItem.OnDataEvent
	///		Model.AddItem
	///		Model.RemoveItem
	/// 
	/// Build model
	/// 
	///		Model -> Build 
	///		    -> Clear
	///		    -> Data.GetEnumerator -> ProcessDataItem
	///		    -> PostProcessDataItems;
	///		    -> CalculateOverallAttributes
	/// 
	/// Calculate attributes
	/// 
	///		CalculateOptimizedAndOverallAttributes
	///		    -> foreach item 
	///		        -> CalculateOptimizedAttributes 
	///		        -> CalculateOverallAttributes
	/// 
	/// If a model property changes, use Model.OnPropertyChanged for setting 
	/// model reference for IModelItems and call CalculateOptimizedAndOverallAttributes
	/// followed by view.OnModelItemsUpdate and/or view.OnModelItemUpdate.
	/// </summary>
	public abstract class Model : IEnumerable<IModelItem2>
	{

		public abstract IEnumerator<IModelItem2> GetEnumerator();

		public abstract void OnPropertyChanged(object sender, PropertyChangedEventArgs e);
		public abstract IModelItem2 AddItem(IMarketDataEvent e, bool notifyView);
		public abstract void RemoveItem(IModelItem2 modelItem);

		protected abstract List<IModelItem2> ProcessDataEvent(IMarketDataEvent e);
		protected abstract List<IModelItem2> ProcessDataItem(IDataItem dataItem);
		protected abstract void PostProcessDataItems();

		private Data _data;
		public Data Data { get { return _data; } protected set { _data = value; } }

		public IModelItem2 Last { get; protected set; }
		public bool IsExternalData { get; protected set; }

		public ModelState State { get; set; }
		private readonly ViewModel _viewModel;
		public ViewModel ViewModel { get { return _viewModel; } }
		public IIndicator Indicator { get { return _indicator; } }
		private readonly IIndicator _indicator;

		/// <summary>
		/// On each processed event this list is replaced by the one ProcessDataEvent returns, so
		/// entries added through AddDataEventSubscriber last only until that event.
		/// </summary>
		protected List<IModelItem2> dataEventSubscribers { get; set; }
		protected object dataEventSubscribersLock = new object();

		public Model(IIndicator indicator, ViewModel viewModel)
		{
			IsExternalData = false;
			_viewModel = viewModel;
			_indicator = indicator;
			State = ModelState.CollectingData;
			dataEventSubscribers = new List<IModelItem2>();
		}

		//IEnumerable
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		//IEnumerable

		public void AddDataEventSubscriber(IModelItem2 modelItem)
		{
			lock (dataEventSubscribersLock)
			{
				// Duplicates are detected by Id, so a second item with the same Id is ignored even
				// if it is a different object.
				if (!dataEventSubscribers.Exists(x => x.Id == modelItem.Id))
				{
					dataEventSubscribers.Add(modelItem);
				}
			}
		}
		
		public void RemoveDataEventSubscriber(IModelItem2 modelItem) 
		{
			lock (dataEventSubscribersLock)
			{
				// Removal uses the list's equality lookup rather than the Id match used when
				// adding.
				dataEventSubscribers.Remove(modelItem); 
			}
		}

		public virtual void OnDataEvent(IMarketDataEvent e)
		{
			// When IsExternalData is set, the event is not recorded here and only reaches the
			// model items.
			if (!IsExternalData) Data.OnDataEvent(e);

			// Events reach the model items while processing, or while still collecting if the
			// indicator asks for historical and realtime refresh. In any other state they are only
			// stored in Data.
			if (State == ModelState.ProcessingData || (State == ModelState.CollectingData && Indicator.ModelIncrementRefresh == ModelIncrementRefresh.HistoricalRealtime))
			{
				lock (dataEventSubscribersLock)
				{
					// Holding the lock while ProcessDataEvent runs and each item is updated keeps
					// AddDataEventSubscriber and RemoveDataEventSubscriber from changing the list
					// during the loop.
					dataEventSubscribers = ProcessDataEvent(e);
					foreach (var modelItem in dataEventSubscribers)
					{
						modelItem.OnDataEvent(e);
						modelItem.ViewItem?.View.OnModelItemUpdate(modelItem);
					}
				}
			}
		}

		public virtual void Clear()
		{
			Last = null;
		}

		public void CalculateOptimizedAndOverallAttributes()
		{
			// Only items with a view are recalculated, but every item with a ViewItem is notified,
			// and the whole view is refreshed once after the loop.
			foreach (var modelItem in this)
			{
				if (modelItem.HasView)
				{
					modelItem.CalculateOptimizedAttributes();
					modelItem.CalculateOverallAttributes();
				}

				modelItem.ViewItem?.View.OnModelItemUpdate(modelItem);
			}
			ViewModel.View.OnModelItemsUpdate();
		}

		public virtual void Build()
		{
			// Rebuild order: reset, replay each stored data item in the data's enumeration order,
			// let the subclass finish, then refresh overall attributes.
			Clear();

			foreach (var dataItem in Data) 
				ProcessDataItem(dataItem);

			PostProcessDataItems();

			//Refresh overall attributes. No need to refresh optimized attributes (need for max/min normalization)
			foreach (var modelItem in this) 
				if (modelItem.HasView) modelItem.CalculateOverallAttributes();
		}

		public static ModelAttribute GetModelAttribute(Type t, string propertyName)
		{
			// Only public instance properties are searched. The result is null when no property
			// has that name or the first match lacks ModelAttribute.
			var propertyInfos = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == propertyName);
			if (propertyInfos.Count() > 0)
			{
				return propertyInfos.First().GetCustomAttribute(typeof(ModelAttribute)) as ModelAttribute;
			}
			else return null;
		}

		public static bool HasModelAttribute(Type t, string propertyName){ return GetModelAttribute(t, propertyName) != null; }
	}
	#endregion Model

	#region Data
	// =========================================================================
	//
	public abstract class Data : IEnumerable<IDataItem>
	{
		private readonly Model _model;
		private IDataItem _last;

		public abstract void OnDataEvent(IMarketDataEvent e);

		public Model Model { get { return _model; } }
        public IDataItem Last { get { return _last; } protected set { _last = value; } }

		public Data(Model model)
		{
			_model = model;
		}

        //IEnumerable
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public abstract IEnumerator<IDataItem> GetEnumerator();
        //IEnumerable
	}
	#endregion Data
}
