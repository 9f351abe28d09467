namespace Sun.Wadl
{
    #region Using
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    #endregion Using

    [Serializable()]
    [GeneratedCodeAttribute("xsd", "4.0.21006.1")]
    [XmlTypeAttribute(Namespace="http://wadl.dev.java.net/2009/02")]
    public enum ParamStyle
    {
        plain, query, matrix, header, template
    } // End public enum ParamStyle
} // End namespace Sun.Wadl
