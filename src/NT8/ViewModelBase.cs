using System.ComponentModel;

namespace TelreVan.NT8
{
	public class ViewModelBase : INotifyPropertyChanged 
	{
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises PropertyChanged with this object as sender, whatever sender was passed in.
		/// </summary>
		protected void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
		
			if(this.PropertyChanged != null)
			
			{
			
				this.PropertyChanged(this, e);
			
			}
		}
		 public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied first so that an unsubscribe between the check and the call
			// cannot leave it null.
			var handler = PropertyChanged;
				
			if (handler != null)
			
			{
			
				handler(this, new PropertyChangedEventArgs(propertyName));
			
			}
		}
	}
}
