// Stand-in for the maker's client framework: base class of its data objects.
using System.ComponentModel;

namespace MelriVik.Omni.Domain.DataModel.Base.Base
{
    /// <summary>
    /// A data object with a string id that tells bound views when one of its values changes.
    /// </summary>
    public abstract class Entity : INotifyPropertyChanged
    {
        public string Id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
