using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("FdtClrExtension.Tests")]
