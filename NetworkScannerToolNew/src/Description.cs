/*
 * Holds a header and a short description for display, raising PropertyChanged from each setter so
 * WPF bindings pick up new text; both setters route through OnPropertyChanged with the property's
 * own name.
 */
using System.ComponentModel;


namespace NetworkScannerToolNew
{
    public class Description:INotifyPropertyChanged
    {
        private string header;
        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.header = value;
                this.OnPropertyChanged("Header");
            }
        }
        private string briefDescription;
        public string BriefDescription
        {
            get
            {
                return this.briefDescription;
            }
            set
            {
                this.briefDescription = value;
                this.OnPropertyChanged("BriefDescription");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so the check turns the raise into a no-op;
            // setters raise even when the value is unchanged.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
