namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the Model index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Model: INotifyPropertyChanged {
        private string modelfilename;
        private string modeldesc;

        /// <summary>
        /// create an empty Model entry
        /// </summary>
        public Model() { }

        /// <summary>
        /// create a Model entry from the file name and description
        /// </summary>
        public Model(string filename, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.modelfilename = filename;
            this.modeldesc = desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string Model_FileName {
            get { return this.modelfilename; }
            set {
                this.modelfilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Model_FileName"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string Model_Desc {
            get { return this.modeldesc; }
            set {
                this.modeldesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Model_Desc"));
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
