using System.Runtime.CompilerServices;

// The application calls the internal dispatching extensions of this library.
[assembly: InternalsVisibleTo("Allavik.ELibrary")]
