using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// A list of firmware packages that tells each change of its content as a change of the
    /// property it is kept in, whose name it is given.
    /// </summary>
    public class ActuatorFirmwareDataCollection : ObservableCollection<ActuatorFirmwareData>
    {
        public string Name { get; private set; }

        public new event PropertyChangedEventHandler PropertyChanged;

        public ActuatorFirmwareDataCollection(string name)
        {
            this.Name = name;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Name));
            }
        }
    }
}
