using System.Reflection;

// The N7018A server reports this assembly's version as the fixture firmware version, which the
// ValiFrame client checks against its tested versions (1.0.0).
[assembly: AssemblyVersion("1.0.0.0")]
