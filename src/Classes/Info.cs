namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the Info index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Info: INotifyPropertyChanged {
        private string infofilename;
        private string infodesc;

        /// <summary>
        /// create an empty Info entry
        /// </summary>
        public Info() { }

        /// <summary>
        /// create an Info entry from the file name and description
        /// </summary>
        public Info(string filename, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.infofilename = filename;
            this.infodesc = desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string Info_FileName {
            get { return this.infofilename; }
            set {
                this.infofilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Info_FileName"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string Info_Desc {
            get { return this.infodesc; }
            set {
                this.infodesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Info_Desc"));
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
