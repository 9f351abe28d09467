namespace Sun.Wadl
{
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.Xml;
    using System.Diagnostics;
    using System.ComponentModel;

    // 
    // Dieser Quellcode wurde automatisch generiert von xsd, Version=4.0.21006.1.
    // 

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class application
    {

        private doc[] docField;

        private grammars grammarsField;

        private resources[] resourcesField;

        private object[] itemsField;

        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [XmlElementAttribute("doc")]
        public doc[] doc
        {
            get
            {
                return this.docField;
            }
            set
            {
                this.docField = value;
            }
        }

        /// <remarks/>
        public grammars grammars
        {
            get
            {
                return this.grammarsField;
            }
            set
            {
                this.grammarsField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("resources")]
        public resources[] resources
        {
            get
            {
                return this.resourcesField;
            }
            set
            {
                this.resourcesField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("param", typeof(param))]
        [XmlElementAttribute("representation", typeof(representation))]
        [XmlElementAttribute("resource_type", typeof(resource_type))]
        [XmlElementAttribute("method", typeof(method))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class grammars
    {

        private doc[] docField;

        private include[] includeField;

        private System.Xml.XmlElement[] anyField;
        
        /// <remarks/>
        [XmlElementAttribute("doc")]
        public doc[] doc
        {
            get
            {
                return this.docField;
            }
            set
            {
                this.docField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("include")]
        public include[] include
        {
            get
            {
                return this.includeField;
            }
            set
            {
                this.includeField = value;
            }
        }

        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class resource
    {

        private doc[] docField;

        private param[] paramField;

        private object[] itemsField;

        private System.Xml.XmlElement[] anyField;

        private string idField;

        private string[] typeField;

        private string queryTypeField;

        private string pathField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [XmlElementAttribute("doc")]
        public doc[] doc
        {
            get
            {
                return this.docField;
            }
            set
            {
                this.docField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("param")]
        public param[] param
        {
            get
            {
                return this.paramField;
            }
            set
            {
                this.paramField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("method", typeof(method))]
        [XmlElementAttribute("resource", typeof(resource))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="ID")]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="anyURI")]
        public string[] type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string queryType
        {
            get
            {
                return this.queryTypeField;
            }
            set
            {
                this.queryTypeField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        /// <remarks/>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class param
    {

        private doc[] docField;

        private option[] optionField;

        private link linkField;

        private System.Xml.XmlElement[] anyField;

        private string hrefField;

        private string nameField;

        private ParamStyle styleField;

        private bool styleFieldSpecified;

        private string idField;

        private System.Xml.XmlQualifiedName typeField;

        private string defaultField;

        private bool requiredField;

        private bool repeatingField;

        private string fixedField;

        private string pathField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <summary>
        /// Initializes a new instance of the param class.
        /// </summary>
        public param()
        {
            this.requiredField = false;
            this.repeatingField = false;
        }

        ///             <summary/>
        [XmlElementAttribute("doc")]
        public doc[] doc
        {
            get
            {
                return this.docField;
            }
            set
            {
                this.docField = value;
            }
        }

        ///             <summary/>
        [XmlElementAttribute("option")]
        public option[] option
        {
            get
            {
                return this.optionField;
            }
            set
            {
                this.optionField = value;
            }
        }

        ///             <summary/>
        public link link
        {
            get
            {
                return this.linkField;
            }
            set
            {
                this.linkField = value;
            }
        }

        ///             <summary/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute(DataType="anyURI")]
        public string href
        {
            get
            {
                return this.hrefField;
            }
            set
            {
                this.hrefField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute(DataType="NMTOKEN")]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute()]
        public ParamStyle style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        ///             <summary/>
        [XmlIgnoreAttribute()]
        public bool styleSpecified
        {
            get
            {
                return this.styleFieldSpecified;
            }
            set
            {
                this.styleFieldSpecified = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute(DataType="ID")]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute()]
        public string @default
        {
            get
            {
                return this.defaultField;
            }
            set
            {
                this.defaultField = value;
            }
        }

        ///             <summary/>
        [DefaultValueAttribute(false)]
        [XmlAttributeAttribute()]
        public bool required
        {
            get
            {
                return this.requiredField;
            }
            set
            {
                this.requiredField = value;
            }
        }

        ///             <summary/>
        [DefaultValueAttribute(false)]
        [XmlAttributeAttribute()]
        public bool repeating
        {
            get
            {
                return this.repeatingField;
            }
            set
            {
                this.repeatingField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute()]
        public string @fixed
        {
            get
            {
                return this.fixedField;
            }
            set
            {
                this.fixedField = value;
            }
        }

        ///             <summary/>
        [XmlAttributeAttribute()]
        public string path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        ///             <summary/>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class option
    {

        private doc[] docField;

        private System.Xml.XmlElement[] anyField;

        private string valueField;

        private string mediaTypeField;

        private System.Xml.XmlAttribute[] anyAttrField;

        /// <remarks/>
        [XmlElementAttribute("doc")]
        public doc[] doc
        {
            get
            {
                return this.docField;
            }
            set
            {
                this.docField = value;
            }
        }

        /// <remarks/>
        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string mediaType
        {
            get
            {
                return this.mediaTypeField;
            }
            set
            {
                this.mediaTypeField = value;
            }
        }

        /// <remarks/>
        [XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class doc
    {
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class include
    {

        private string hrefField;

        /// <remarks/>
        [XmlAttributeAttribute(DataType="anyURI")]
        public string href
        {
            get
            {
                return this.hrefField;
            }
            set
            {
                this.hrefField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class resources
    {

        private resource[] resourceField;

        private string baseField;

        /// <remarks/>
        [XmlElementAttribute("resource")]
        public resource[] resource
        {
            get
            {
                return this.resourceField;
            }
            set
            {
                this.resourceField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="anyURI")]
        public string @base
        {
            get
            {
                return this.baseField;
            }
            set
            {
                this.baseField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class resource_type
    {
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class method
    {

        private request requestField;

        private response[] responseField;

        private string nameField;

        private string idField;

        /// <remarks/>
        public request request
        {
            get
            {
                return this.requestField;
            }
            set
            {
                this.requestField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("response")]
        public response[] response
        {
            get
            {
                return this.responseField;
            }
            set
            {
                this.responseField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="NMTOKEN")]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute(DataType="ID")]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class request
    {

        private param[] paramField;

        private representation[] representationField;

        /// <remarks/>
        [XmlElementAttribute("param")]
        public param[] param
        {
            get
            {
                return this.paramField;
            }
            set
            {
                this.paramField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("representation")]
        public representation[] representation
        {
            get
            {
                return this.representationField;
            }
            set
            {
                this.representationField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class response
    {

        private representation[] representationField;

        private string statusField;

        /// <remarks/>
        [XmlElementAttribute("representation")]
        public representation[] representation
        {
            get
            {
                return this.representationField;
            }
            set
            {
                this.representationField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class representation
    {

        private string mediaTypeField;

        private System.Xml.XmlQualifiedName elementField;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string mediaType
        {
            get
            {
                return this.mediaTypeField;
            }
            set
            {
                this.mediaTypeField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName element
        {
            get
            {
                return this.elementField;
            }
            set
            {
                this.elementField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://wadl.dev.java.net/2009/02")]
    [XmlRootAttribute(Namespace="http://wadl.dev.java.net/2009/02", IsNullable=false)]
    public class link
    {
    }
}
