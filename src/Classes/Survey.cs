namespace Project_Indexer.Classes {
    using System.ComponentModel;
    /// <summary>
    /// class to declare object for the Survey index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Survey: INotifyPropertyChanged {
        private string surveyfilename;
        /// <summary>
        /// The file type is held as plain text, so nothing here limits it to a fixed set of values.
        /// </summary>
        private string surveyfiletypevalue;
        private string surveydesc;

        /// <summary>
        /// create an empty Survey entry
        /// </summary>
        public Survey() { }

        /// <summary>
        /// create a Survey entry from the file name, file type and description
        /// </summary>
        public Survey(string filename, string filetypevalue, string desc) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.surveyfilename = filename;
            this.surveyfiletypevalue = filetypevalue;
            this.surveydesc = desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string Survey_FileName {
            get { return this.surveyfilename; }
            set {
                this.surveyfilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Survey_FileName"));
            }
        }

        /// <summary>
        /// get/set the file type value and notify a change in the file type value
        /// </summary>
        public string Survey_FileTypeValue {
            get { return this.surveyfiletypevalue; }
            set {
                this.surveyfiletypevalue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Survey_FileTypeValue"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string Survey_Desc {
            get { return this.surveydesc; }
            set {
                this.surveydesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Survey_Desc"));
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
