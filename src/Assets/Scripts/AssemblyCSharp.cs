// The namespace that MonoDevelop gave new scripts; six files import it, none uses anything of it.
namespace AssemblyCSharp
{
}
