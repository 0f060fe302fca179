// Stand-in for DnsLookup.dll. Nothing in the program calls it; Program.CheckRequiredFiles only
// requires the file to be present.
namespace DnsLookup
{
}
