// Namespace imported by RDSCreatableObject and ResultEventArgs; nothing in it is referenced.
namespace rds.attributes
{
}
