/*
 * Draws a flat slab cuboid using one mesh shared by every Floor, stretched to the cuboid's sizes.
 * Position, collision and movement come from Cuboid, and moveFloor simply forwards to it.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Master_Builder
{
    internal class Floor : Cuboid
    {
	public const float SIZE_MAX_XZ = 10;
	public const float SIZE_MIN_XZ = .5f;

	// Attributes

	public static Microsoft.DirectX.Direct3D.Mesh mesh = null; //the mesh
	public static string fileName = "Meshes\\floor.x";

	private float scalingX = 0;
	private float scalingY = 0;
	private float scalingZ = 0;
	
	public static Material[] materials;
        public static Texture[] textures;
        public static Vector3 center;
        public static float radius;

	public Floor(float x , float y , float z, float sX, float sY, float sZ) : base(x,y,z,sX,sY,sZ) 
	{
	    setScaling(sX,sY,sZ);
	}

	public void setScaling(float sx, float sy, float sz)
        {
	    // X and Z sizes are divided by SIZE_MAX_XZ and Y by 1, so sX = 5 and sY = 0.2 give scale
	    // factors 0.5 and 0.2.
	    scalingX = sx / SIZE_MAX_XZ;
	    scalingY = sy / 1;
	    scalingZ = sz / SIZE_MAX_XZ;
        }

	public	bool drawFloor(Device device, SceneManager sceneManager)
        {
	    if (mesh == null) return false; 

	    // The mesh is scaled first, then moved to X, Y, Z, the cuboid's lowest corner. World is
	    // reset to Identity afterwards so later draws start untransformed.
	    device.Transform.World = Matrix.Scaling(scalingX,scalingY,scalingZ) * Matrix.Translation(this.X, this.Y, this.Z);

	    //draw the floor
	    sceneManager.DrawMesh(device,mesh,materials,textures);

	    //reinit the matrix transformation
	    device.Transform.World = Matrix.Identity;

	    return true;
        }

	public void moveFloor(SceneManager sceneManager, int orientation, float movementSize)
        {
	    moveCuboid(sceneManager,orientation,movementSize);
        }
    }
}
