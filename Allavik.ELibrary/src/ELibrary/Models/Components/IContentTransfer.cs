/*
 * Declares an application service whose Transfer accepts any number of content entries.
 */
using Allavik.Pattern.Mvvm.ApplicationServices;


namespace Allavik.ELibrary.Models.Components
{
    public interface IContentTransfer : IApplicationService
    {
      
        void Transfer(params ContentEntry[] contents);
    
       
    }
}
