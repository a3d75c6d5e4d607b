namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the sheet index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Sheet: INotifyPropertyChanged {
        /// <summary>
        /// The sheet number is kept as a string, so sorting on it compares text, and "10" sorts
        /// before "9".
        /// </summary>
        private string shnumber;
        private string shfilename;
        private string shname;
        private string shdesc;

        /// <summary>
        /// create an empty sheet entry
        /// </summary>
        public Sheet() { }

        /// <summary>
        /// create a sheet entry from the sheet number, file name, sheet name and description
        /// </summary>
        public Sheet(string sheetnumber, string filename, string sheetname, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.shnumber = sheetnumber;
            this.shfilename = filename;
            this.shname = sheetname;
            this.shdesc = desc;
        }

        /// <summary>
        /// get/set the sheet number and notify a change in the sheet number
        /// </summary>
        public string SH_Number {
            get { return this.shnumber; }
            set {
                this.shnumber = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("SH_Number"));
            }
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string SH_FileName {
            get { return this.shfilename; }
            set {
                this.shfilename = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SH_FileName"));
            }
        }

        /// <summary>
        /// get/set the sheet name and notify a change in the sheet name
        /// </summary>
        public string SH_Name {
            get { return this.shname; }
            set {
                this.shname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SH_Name"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string SH_Desc {
            get { return this.shdesc; }
            set {
                this.shdesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SH_Desc"));
            }
        }

        /// <summary>
        /// function to handle the events of the observed objects
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e) {
            // The null check lets a value be set before anything has subscribed; with no handlers
            // no event is raised.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// event to register the changed properties
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

}
