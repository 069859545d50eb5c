/*
 * Draws a cubic stone from one shared mesh, sized so that the mesh's cube matches the stone's edge
 * length and centred in its cuboid. moveStone forwards to Cuboid's movement.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Master_Builder
{
    internal class Stone : Cuboid
    {
	// Attributes

	public static Microsoft.DirectX.Direct3D.Mesh mesh = null; //the mesh
	public static string fileName = "Meshes\\cubic_pierre.x";


	private float scaling = 0;

	public static Material[] materials;
        public static Texture[] textures;
        public static Vector3 center;
        public static float radius;

        public Stone(float origX, float origY, float origZ, float s)
            : base(origX,origY,origZ,s,s,s)
        {
            setScaling(s);
        }

	public void setScaling(float s)
        {
	    // A cube whose bounding sphere has radius r has edge 2r/√3, so this factor maps the mesh's
	    // edge onto s. The static radius must already hold the loaded mesh's value.
	    scaling = (float)(s / (2 * radius/System.Math.Sqrt(3))); 
        }

        public bool drawStone(Device device, SceneManager sceneManager)
        {
	    if (mesh == null) return false;

	     //translation
	    Matrix transMatrix = Matrix.Translation(new Vector3(this.X + this.SizeX/2, this.Y + this.SizeY/2, this.Z + this.SizeZ/2));
            device.Transform.World = Matrix.Scaling(scaling, scaling, scaling) * transMatrix;

	    //draw the stone
	    sceneManager.DrawMesh(device,mesh,materials,textures);

	    //reinit transformation
	    device.Transform.World = Matrix.Identity;

	    return true;
        }


        public void moveStone(SceneManager sceneManager, int orientation, float movementSize)
        {
            moveCuboid(sceneManager, orientation, movementSize);
        }

    }
}
