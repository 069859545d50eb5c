/*
 * Draws an upright column cuboid from one shared mesh, scaled to the pillar's width and height.
 * Cuboid supplies position and movement, and movePilar forwards to it.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Master_Builder
{
    internal class Pilar : Cuboid
    {

	public const float SIZE_MAX_Y = 5;
	public const float SIZE_MIN_Y = .5f;

	// Attributes

	public static Microsoft.DirectX.Direct3D.Mesh mesh = null; //the mesh
	public static string fileName = "Meshes\\column_plus.x";


	private float scalingXZ = 0;
	private float scalingY = 0;

	public static Material[] materials;
	public static Texture[] textures;
	public static Vector3 center;
	public static float radius;


	//Constructeur

	public Pilar(float x,float y,float z, float sXZ, float sY) : base(x,y,z,sXZ,sY,sXZ)
        {
	    setScaling(sXZ,sY);
        }

	public void setScaling(float sxz, float sy)
        {
	    // Width is halved and height is divided by SIZE_MAX_Y, so sXZ = 1 and sY = 2.5 give
	    // factors 0.5 and 0.5.
	    scalingXZ = sxz / 2;
	    scalingY = sy / SIZE_MAX_Y;
        }

	public bool drawPilar(Device device, SceneManager sceneManager)
        {
	    if (mesh == null) return false;

	    //translation
	    Matrix transMatrix = Matrix.Translation(new Vector3(this.X, this.Y, this.Z));
	    // The mesh's Z axis takes the height factor, and the quarter turn about X then lays that
	    // axis along the world's vertical line. The column is then moved to X, Y, Z.
	    device.Transform.World = Matrix.Scaling(scalingXZ, scalingXZ, scalingY) * Matrix.RotationX((float)(Math.PI / 2)) * transMatrix;


	    //draw Pilar
	    sceneManager.DrawMesh(device, mesh, materials, textures);
	    
	    //reinit transformation
	    device.Transform.World = Matrix.Identity;

	    return true;
        }


	public void movePilar(SceneManager sceneManager, int orientation, float movementSize)
        {
	    moveCuboid(sceneManager,orientation,movementSize);
        }
    }
}
