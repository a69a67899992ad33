/*
 * Base for the check-table models: subclasses call NotifyPropertyChanged with a property name to
 * tell bound views to reread that property.
 */
using System.ComponentModel;

namespace RedactionManager.UI.CheckTable.Models
{
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            // This does nothing when no handler is attached. The name is a plain string, so a typo
            // or a renamed property notifies the wrong name without any error.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
