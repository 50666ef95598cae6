/*
 * Supplies bindable models for a notification window's file list and a width converter for its
 * XAML. FileListViewModal exposes the collection, and FileListObject holds each file's name,
 * creation date and path. Both inherit SetProperty, which raises PropertyChanged only when a value
 * really changes, so bindings refresh without redundant events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Data;
using System.Runtime.CompilerServices;
using System.Diagnostics.Eventing.Reader;

namespace DrataVo.Notification
{
    public class FileListViewModal : FileListObservableObject
    {
        private ObservableCollection<FileListObject> _fileList;
        public ObservableCollection<FileListObject> fileList
        {
            get
            {
                return _fileList;
            }
            set
            {
                // Only replacing the whole collection raises a change here; additions and removals
                // are announced by the ObservableCollection itself.
                SetProperty(ref _fileList, value);
            }
        }
    }

    public class FileListObject : FileListObservableObject
    {
        private String _fileName;
        private DateTime _creationDate;
        private String _filePath;

        public String fileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                SetProperty(ref _fileName, value);
            }
        }
        public DateTime creationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                SetProperty(ref _creationDate, value);
            }
        }
        public String filePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                SetProperty(ref _filePath, value);
            }
        }
    }

    public class FileListObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            // Equality uses object.Equals, so equal strings or dates skip the event. The property
            // name comes from the calling property through CallerMemberName.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    public class TextBoxWidthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is parsed as a whole number, and a null parameter counts as 0. With a
            // bound width of 300 and a parameter of 20, the result is 280. The value must be a
            // boxed double.
            double param = System.Convert.ToInt32(parameter);
            if (value != null)
            {
                return (double)value - param;
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }


    }

}
