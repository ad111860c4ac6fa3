namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Identifies a content on a service. Two identifiers with the same barcode, sub barcode and
    /// scheme are equal, so identifiers from different loan lists compare as the same content.
    /// </summary>
    [DataContract]
    public class ContentIdentifier : IEquatable<ContentIdentifier>
    {
        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public string SubBarcode { get; set; }

        [DataMember]
        public string Scheme { get; set; }

        public bool Equals(ContentIdentifier other)
        {
            if (object.ReferenceEquals(other, null)) return false;

            return this.Barcode == other.Barcode
                && this.SubBarcode == other.SubBarcode
                && this.Scheme == other.Scheme;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ContentIdentifier);
        }

        public override int GetHashCode()
        {
            return (this.Barcode ?? string.Empty).GetHashCode()
                ^ (this.SubBarcode ?? string.Empty).GetHashCode()
                ^ (this.Scheme ?? string.Empty).GetHashCode();
        }

        public static bool operator ==(ContentIdentifier left, ContentIdentifier right)
        {
            return object.ReferenceEquals(left, null) ? object.ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ContentIdentifier left, ContentIdentifier right)
        {
            return !(left == right);
        }
    }
}
