/*
 * Pairs a model with its view and forwards clearing, building, property changes and disposal to
 * them, calling the model before the view in each of the three paired steps.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace TelreVan
{
    public abstract class ViewModel : IDisposable
    {
        private Model model;
        public Model Model 
        {
            get
            {
                return this.model;
            }
            protected set
            {
                this.model = value;
            }
        }

        private View view;
        public View View 
        {
            get
            {
                return this.view;
            }
            protected set
            {
                this.view = value;
            }
        }

        #region Functions
        public virtual void Dispose()
        {
            this.View.Dispose();
        }
        public virtual IViewItem AddViewModelItem()
        {
            // Passing CREATE_VIEW makes AddItem create the view item, so View.Last() returns the
            // item just made.
            this.Model.AddItem(null, ChartProfilesModel.CREATE_VIEW);
            return this.View.Last();
        }
        public void Clear()
        {
            this.Model.Clear();
            this.View.Clear();
        }
        public void Build()
        {
            // The model is built first so the view is built from finished model items.
            this.Model.Build();
            this.View.Build();
        }
        public virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model re-reads its settings before the view handles the same change.
            this.Model.OnPropertyChanged(sender, e);
            this.View.OnPropertyChanged(sender, e);
        }
        #endregion
    }
}
