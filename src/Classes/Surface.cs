namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the surface index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Surface: INotifyPropertyChanged {
        private string surffilename;
        /// <summary>
        /// The surface type is held as plain text, so nothing here limits it to a fixed set of
        /// values.
        /// </summary>
        private string surftypevalue;
        private string surfreportname;
        private string surfdesc;

        /// <summary>
        /// create an empty surface entry
        /// </summary>
        public Surface() { }

        /// <summary>
        /// create a surface entry from the file name, type, report name and description
        /// </summary>
        public Surface(string filename, string typevalue, string reportname, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.surffilename = filename;
            this.surftypevalue = typevalue;
            this.surfreportname = reportname;
            this.surfdesc = desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string Surf_FileName {
            get { return this.surffilename; }
            set {
                this.surffilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Surf_FileName"));
            }
        }

        /// <summary>
        /// get/set the surface type and notify a change in the surface type
        /// </summary>
        public string Surf_TypeValue {
            get { return this.surftypevalue; }
            set {
                this.surftypevalue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Surf_TypeValue"));
            }
        }

        /// <summary>
        /// get/set the report name and notify a change in the report name
        /// </summary>
        public string Surf_ReportName {
            get { return this.surfreportname; }
            set {
                this.surfreportname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Surf_ReportName"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string Surf_Desc {
            get { return this.surfdesc; }
            set {
                this.surfdesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Surf_Desc"));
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
