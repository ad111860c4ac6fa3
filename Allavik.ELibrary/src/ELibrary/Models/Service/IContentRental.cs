using System;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A loan of one content to the signed-in user.
    /// </summary>
    public interface IContentRental
    {
        object RentalId { get; }

        DateTime? Rent { get; }

        DateTime? Expiration { get; }

        IContent Content { get; }
    }
}
