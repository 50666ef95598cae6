/*
 * One row of the pick lists. Name is the option key written to the session, sizeName is the label
 * shown, and the two brushes colour the row through the item template.
 */
namespace NetworkScannerToolNew.RemoteScan
{
    using System.ComponentModel;
    using System.Windows.Media;

    /// <summary>
    /// This is the controller for Papersize DialogBox items
    /// </summary>
    public class SizeItem : INotifyPropertyChanged
    {
        #region Declarations
        private bool ischecked;
        #endregion
        public string Name { get; set; }

        public string sizeName { get; set; }

        public SolidColorBrush selectionColor { get; set; }

        public SolidColorBrush textColor { get; set; }

        /// <summary>
        /// Only this property raises PropertyChanged, and only when the value actually changes.
        /// Name, sizeName and the brushes are set before binding, and a row does not refresh if
        /// they change later.
        /// </summary>
        public bool isChecked
        {
            get
            {
                return this.ischecked;
            }

            set
            {
                if (this.ischecked != value)
                {
                    this.ischecked = value;

                    // Propertychanged event code
                    this.OnPropertyChanged("isChecked");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
