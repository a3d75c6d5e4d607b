namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the basemap index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Basemap: INotifyPropertyChanged {
        private string bmfilename;
        private string bmdesc;

        /// <summary>
        /// create an empty basemap entry
        /// </summary>
        public Basemap() { }

        /// <summary>
        /// create a basemap entry from the file name and description
        /// </summary>
        public Basemap(string filename, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.bmfilename = filename;
            this.bmdesc = desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string BM_FileName {
            get { return this.bmfilename; }
            set {
                this.bmfilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("BM_FileName"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string BM_Desc {
            get { return this.bmdesc; }
            set {
                this.bmdesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BM_Desc"));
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
