using System.Runtime.CompilerServices;

// The reply parsers and the other internal classes are tested directly by the one test project.
[assembly: InternalsVisibleTo("Tests")]
