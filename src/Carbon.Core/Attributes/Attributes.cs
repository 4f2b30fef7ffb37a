// Holds the framework's attribute types; the audio code imports this namespace.
namespace Carbon.Attributes
{
}
