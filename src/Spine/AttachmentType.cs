/*
 * Spine attachment kinds: region, bounding box, mesh, linked mesh and path.
 */
namespace Spine {
public enum AttachmentType {
	Region, Boundingbox, Mesh, Linkedmesh, Path
}
}
