/*
 * Holds a key/value pair with a read-only flag and implements INotifyPropertyChanged through a
 * helper that raises the event for a named property.
 */
using System.ComponentModel;

namespace JPassword.Core
{
    public class FieldEdit : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached, so nothing fails when there are no
        /// subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
