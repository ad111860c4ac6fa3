/*
 * Gives XmlSerializer the shape of a server list: the attributes map the class and its Services
 * array to the XML names used in the file.
 */
namespace Allavik.ELibrary.Models.Service
{
    #region Using Directives

    using System.ServiceModel;
    using System.Xml.Serialization;

    #endregion

    [XmlType(TypeName = "eLIFServerListFile")]
    public class ServicesSource
    {
        public const string Namespace = "http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Interlock";

        [XmlArray(ElementName = "eLIFServerList")]
        public ServiceDescriptor[] Services
        {
            get;
            set;
        }
    }
}
