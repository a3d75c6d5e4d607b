namespace Project_Indexer.Classes {
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// class to declare object for the alignment index within the report index
    /// implements the nofitify property changed interface
    /// </summary>
    public class Alignment : INotifyPropertyChanged {
        private string alignfilename;
        private string alignname;
        private string alignhortype;
        private string alignhorname;
        private string alignvertexnamevalue;
        /// <summary>
        /// The list holds the existing vertical profile names offered for choice, and
        /// alignvertexnamevalue holds the one picked from it.
        /// </summary>
        private List<string> alignvertexname;
        private string alignvertpronamevalue;
        /// <summary>
        /// The list holds the proposed vertical profile names offered for choice, and
        /// alignvertpronamevalue holds the one picked from it.
        /// </summary>
        private List<string> alignvertproname;
        private string alignreportname;
        private string aligndesc;

        /// <summary>
        /// create an empty alignment entry
        /// </summary>
        public Alignment() { }

        /// <summary>
        /// create an alignment entry from the given values
        /// </summary>
        public Alignment(
            string FileName,
            string Name,
            string HorType,
            string HorName,
            string AlignVertExNameValue,
            List<string> VertExName,
            string AlignVertProNameValue,
            List<string> VertProName,
            string ReportName,
            string Desc
        ) {
            // The constructor assigns the fields directly, so no PropertyChanged is raised while
            // the entry is built.
            this.alignfilename = FileName;
            this.alignname = Name;
            this.alignhortype = HorType;
            this.alignhorname = HorName;
            this.alignvertexnamevalue = AlignVertExNameValue;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show up here without any notification.
            this.alignvertexname = VertExName;
            this.alignvertpronamevalue = AlignVertProNameValue;
            this.alignvertproname = VertProName;
            this.alignreportname = ReportName;
            this.aligndesc = Desc;
        }

        /// <summary>
        /// get/set the file name and notify a change in the file name
        /// </summary>
        public string Align_FileName {
            get { return this.alignfilename; }
            set {
                this.alignfilename = value;
                // The event name must match the property name exactly, or bindings on this
                // property will not refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Align_FileName"));
            }
        }

        /// <summary>
        /// get/set the alignment name and notify a change in the alignment name
        /// </summary>
        public string Align_Name {
            get { return this.alignname; }
            set {
                this.alignname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_Name"));
            }
        }
        /// <summary>
        /// get/set the horizontal type and notify a change in the horizontal type
        /// </summary>
        public string Align_HorType {
            get { return this.alignhortype; }
            set {
                this.alignhortype = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_HorType"));
            }
        }

        /// <summary>
        /// get/set the horizontal name and notify a change in the horizontal name
        /// </summary>
        public string Align_HorName {
            get { return this.alignhorname; }
            set {
                this.alignhorname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_HorName"));
            }
        }

        /// <summary>
        /// get/set the selected existing vertical name and notify a change in it
        /// </summary>
        public string Align_VertExNameValue {
            get { return this.alignvertexnamevalue; }
            set {
                this.alignvertexnamevalue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_VertExNameValue"));
            }
        }

        /// <summary>
        /// get/set the existing vertical names and notify a change in them
        /// </summary>
        public List<string> Align_VertExName {
            // Adding or removing items in the returned list raises no event; only assigning a new
            // list notifies listeners.
            get { return this.alignvertexname; }
            set {
                // Replacing the list notifies only this property, so Align_VertExNameValue may
                // still hold a name that is not in the new list.
                this.alignvertexname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_VertExName"));
            }
        }

        /// <summary>
        /// get/set the selected proposed vertical name and notify a change in it
        /// </summary>
        public string Align_VertProNameValue {
            get { return this.alignvertpronamevalue; }
            set {
                this.alignvertpronamevalue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_VertProNameValue"));
            }
        }

        /// <summary>
        /// get/set the proposed vertical names and notify a change in them
        /// </summary>
        public List<string> Align_VertProName {
            get { return this.alignvertproname; }
            set {
                // Replacing the list notifies only this property, so Align_VertProNameValue may
                // still hold a name that is not in the new list.
                this.alignvertproname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_VertProName"));
            }
        }

        /// <summary>
        /// get/set the report name and notify a change in the report name
        /// </summary>
        public string Align_ReportName {
            get { return this.alignreportname; }
            set {
                this.alignreportname = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_ReportName"));
            }
        }

        /// <summary>
        /// get/set the description name and notify a change in the description
        /// </summary>
        public string Align_Desc {
            get { return this.aligndesc; }
            set {
                this.aligndesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Align_Desc"));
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
