/*
 * Gives view models a PropertyChanged event and a helper that raises it, reading the handler into
 * a local first so an unsubscribe between the null check and the call cannot lead to a null call.
 */
using System.ComponentModel;

namespace SchLibGenerationTool.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
