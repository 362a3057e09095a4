/*
 * Keeps the profile view items together with two lists of the same model items, re-sorted on every
 * model update so that the last entry holds the largest POCVolume or the largest MaxAbsDelta.
 * Render asks the subclass to fill the render args. When scaling is on, it then lets the item
 * holding the maximum compute a shared pixels-per-contract scale. After that it draws the visible
 * range of items. Items that can still change, or that the user is interacting with, are drawn
 * under Indicator.Sync, the same lock OnPropertyChanged takes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TelreVan
{
	public abstract class ProfilesViewBase : View
	{
		private readonly List<IViewItem> views;
		/// <summary>
		/// Holds the same model items as maxAbsDeltaSorter, but sorted ascending by POCVolume in
		/// OnModelItemsUpdate, so Last gives the maximum.
		/// </summary>
		protected List<IModelItem2> maxLadderVolumeSorter;
		protected List<IModelItem2> maxAbsDeltaSorter;
		public List<IViewItem> Views
		{
			get
			{
				return views;
			}
		}
		/// <summary>
		/// Only correct after OnModelItemsUpdate has sorted since the latest add; Last throws when
		/// the list is empty.
		/// </summary>
		public long MaxLadderVolume
		{
			get
			{
				return ((Profile2)maxLadderVolumeSorter.Last<IModelItem2>()).POCVolume;
			}
		}
		public long MaxLadderAbsDelta
		{
			get
			{
				return ((Profile2)maxAbsDeltaSorter.Last<IModelItem2>()).MaxAbsDelta;
			}
		}
		public ProfilesViewBase(IIndicator indicator, ViewModel viewModel, IController controller)
			: base(indicator, viewModel, controller)
		{
			views = new List<IViewItem>();
			maxLadderVolumeSorter = new List<IModelItem2>();
			maxAbsDeltaSorter = new List<IModelItem2>();
		}
		public override IEnumerator<IViewItem> GetEnumerator()
		{
			return Views.GetEnumerator();
		}
		public override void Clear()
		{
			Views.Clear();
			maxLadderVolumeSorter.Clear();
			maxAbsDeltaSorter.Clear();
		}
		/// <summary>
		/// Registers the model item in both sorters only; no view item is created or added to Views
		/// here, and null is returned.
		/// </summary>
		public override IViewItem CreateAddViewItem(IModelItem2 modelItem)
		{
			maxLadderVolumeSorter.Add(modelItem);
			maxAbsDeltaSorter.Add(modelItem);
			return null;
		}
		/// <summary>
		/// The item leaves the view list, the model and both sorters, so the maxima stop counting
		/// it.
		/// </summary>
		public override void RemoveItem(IViewItem item)
		{
			Views.Remove(item);
			ViewModel.Model.RemoveItem(item.ModelItem);
			maxLadderVolumeSorter.Remove(item.ModelItem);
			maxAbsDeltaSorter.Remove(item.ModelItem);
		}
		/// <summary>
		/// A single item change re-sorts both lists in full, the same as a bulk update.
		/// </summary>
		public override void OnModelItemUpdate(IModelItem2 modelItem)
		{
			OnModelItemsUpdate();
		}
		public override void OnModelItemsUpdate()
		{
			// List.Sort is not stable, so equal values may swap places, but the largest value
			// still ends up last.
			maxLadderVolumeSorter.Sort((IModelItem2 x, IModelItem2 y) => ((Profile2)x).POCVolume.CompareTo(((Profile2)y).POCVolume));
			maxAbsDeltaSorter.Sort((IModelItem2 x, IModelItem2 y) => ((Profile2)x).MaxAbsDelta.CompareTo(((Profile2)y).MaxAbsDelta));
		}
		public override void Reset(bool resetItems)
		{
			base.Reset(resetItems);
		}
		public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			lock (Indicator.Sync)
			{
				foreach (ProfileViewItemBase current in this)
				{
					current.SetProfileViewAttributes(Controller.Selected == current);
				}
			}
			// Level display changes are already in the items (above); a ticks-per-level change
			// resets the layout without rebuilding items.
			if (e.PropertyName.Equals("TicksPerLevel"))
			{
				Reset(false);
			}
			base.OnPropertyChanged(sender, e);
		}
		public abstract void PrepareRenderArgs(RenderArgs args);
		public override void Render(RenderArgs args)
		{
			PrepareRenderArgs(args);
			// Global scaling applies only with ScaleProfiles on and the VP or All profile type
			// shown.
			if (((IVolumeProfileIndicator)Indicator).ScaleProfiles && (((IVolumeProfileIndicator)Indicator).ShowProfileType == ProfileType.VP || ((IVolumeProfileIndicator)Indicator).ShowProfileType == ProfileType.All))
			{
				VolumeProfileBaseRenderArgs volumeProfileBaseRenderArgs = (VolumeProfileBaseRenderArgs)args;
				volumeProfileBaseRenderArgs.IsPixelsPerContractGlobal = true;
				if (((IVolumeProfileIndicator)Indicator).ProfileMode == ProfileMode.Volume || ((IVolumeProfileIndicator)Indicator).ProfileMode == ProfileMode.BuySell || ((IVolumeProfileIndicator)Indicator).ProfileMode == ProfileMode.VolumeDelta)
				{
					// Collects every item tied at the maximum; only the first of them runs
					// CalcBounds with CalcPixelsPerContract and IsPixelsPerContractGlobal set.
					List<IViewItem> list = (from x in Views
					where ((Profile2)x.ModelItem).POCVolume == MaxLadderVolume
					select x).ToList<IViewItem>();
					if (list.Count > 0)
					{
						volumeProfileBaseRenderArgs.CalcPixelsPerContract = true;
						list.First<IViewItem>().CalcBounds(args);
					}
				}
				else
				{
					if (((IVolumeProfileIndicator)Indicator).ProfileMode == ProfileMode.Delta)
					{
						List<IViewItem> list = (from x in Views
						where ((Profile2)x.ModelItem).MaxAbsDelta == MaxLadderAbsDelta
						select x).ToList<IViewItem>();
						if (list.Count > 0)
						{
							volumeProfileBaseRenderArgs.CalcPixelsPerContract = true;
							list.First<IViewItem>().CalcBounds(args);
						}
					}
				}
			}
			// Only the last ShowLastProfilesCount profiles are drawn unless creation is
			// custom or composite, or the count is -1.
			int firstIndex = (((IVolumeProfileIndicator)Indicator).ProfileCreation == ProfileCreation.Custom || ((IVolumeProfileIndicator)Indicator).ProfileCreation == ProfileCreation.Composite || ((IVolumeProfileIndicator)Indicator).ShowLastProfilesCount == -1) ? 0 : (Views.Count - Math.Min(((IVolumeProfileIndicator)Indicator).ShowLastProfilesCount, Views.Count));
			// RenderViewsCount can only narrow the range: 10 views, firstIndex 7, RenderViewsCount
			// 2 gives max(7, 8) = 8.
			if (args.RenderViewsCount > -1)
			{
				firstIndex = Math.Max(firstIndex, Views.Count - args.RenderViewsCount);
			}
			for (int i = firstIndex; i < Views.Count; i++)
			{
				((VolumeProfileBaseRenderArgs)args).IsSelected = (Views[i] == Controller.Selected);
				((VolumeProfileBaseRenderArgs)args).ControlState = Controller.ControlState;
				((VolumeProfileBaseRenderArgs)args).IsOuterLevelLabel = (i == Views.Count - 1 || ((ProfileViewItemBase)Views[i]).ProfileCreation == ProfileCreation.Custom);
				// Finished profiles that are neither last nor selected are drawn without the lock;
				// the rest go through Indicator.Sync.
				if (! ((Profile2)Views[i].ModelItem).IsDeveloping
				      && i != Views.Count - 1
				      && Views[i] != Controller.Selected)
				{
					Views[i].Render(args);
					continue;
				}
				lock (Indicator.Sync)
				{
					Views[i].Render(args);
				}
			}
		}
	}
}
