using System.Runtime.CompilerServices;

// The view models and the model are internal; the shared test project tests them without a window.
[assembly: InternalsVisibleTo("TelbeRen.ValiFrame.Tests")]
