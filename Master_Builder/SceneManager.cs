/*
 * Keeps every placed building block in four lists, one per type code, and addresses each block by
 * an ObjectID holding a type and a list index. The add methods refuse a block once its type's cap
 * is reached, or when the block leaves the room or overlaps another block; deleteCuboid removes a
 * block by its ObjectID. The selection, grab flag and placement preview set through the properties
 * decide the outline colours that drawScene uses. LoadMesh prepares a mesh with its materials and
 * bounding sphere, and DrawMesh renders one for the Stone, Pilar, Floor and Stairs draw methods.
 * Falling blocks are ordered with sortListFallingObjects and then stepped with fallCuboid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using System.Windows.Forms;

namespace Master_Builder
{
    public class SceneManager
    {
	#region Static-Constants

	/// <summary>
	/// These are the room limits: a cuboid's lowest corner must stay at or above the minimums, and
	/// its corner plus size at or below the maximums, as checkCollisionsCuboid tests.
	/// </summary>
	public const float BORDER_MAX_X = 4f;
	public const float BORDER_MAX_Y = 10f;
	public const float BORDER_MAX_Z = 5f;
	public const float BORDER_MIN_X = -4f;
	public const float BORDER_MIN_Y = 0f;
	public const float BORDER_MIN_Z = -3f;

	public const int NB_TYPES = 4;

	/// <summary>
	/// The type codes double as indexes into listCuboids and as values of ObjectID.Type; a Type of
	/// -1 stands for the room border or for no selection.
	/// </summary>
	public const int TYPE_STONE = 0;
	public const int TYPE_PILAR = 1;
	public const int TYPE_FLOOR = 2;
	public const int TYPE_STAIR = 3;

	public const float UNIT = 0.001f;

	#endregion
	#region Attributes-

	/// <summary>
	/// These are the per-type caps that the add methods enforce.
	/// </summary>
	private const int NB_STONES_MAX = 30;
        private const int NB_PILARS_MAX = 20;
        private const int NB_FLOORS_MAX = 20;
        private const int NB_STAIRS_MAX = 20;

	/// <summary>
	/// This is the currently selected object; a Type of -1 means none, as set in the constructor
	/// and checked by moveSelectedObject.
	/// </summary>
	private ObjectID activeObject = new ObjectID(0,0);

	/// <summary>
	/// Chooses the highlight colour in drawScene: purple when grabbed, blue otherwise.
	/// </summary>
	private bool grabbed = false;

	private const float MOVEMENT_FALL = 0.05f;

	private List<ObjectID> fallingObjects = new List<ObjectID>();

	/// <summary>
	/// This is the preview box for a placement; drawScene outlines it green when BoolNewCuboidPlace
	/// is true and red otherwise, and skips it when null.
	/// </summary>
	private Cuboid newCuboidPlace = null;
	private bool boolNewCuboidPlace = false;

	private const float MOVEMENT_KEYBOARD = .2f;

	#endregion

	#region Attributes+
	/// <summary>
	/// Holds one list per type code; each list only receives its matching subclass through the add
	/// methods, and drawScene's casts depend on that.
	/// </summary>
	public List<Cuboid> [] listCuboids;

	public ObjectID ActiveObject
	{
	    get { return this.activeObject; }
	    set { this.activeObject = value; }
	}

	public bool Grabbed
	{
	    get { return this.grabbed; }
	    set { this.grabbed = value; }
	}

	public List<ObjectID> FallingObjects
	{
	    get { return this.fallingObjects; }
	    set { this.fallingObjects = value; }
	}

	public Cuboid NewCuboidPlace
	{
	    get { return this.newCuboidPlace; }
	    set { this.newCuboidPlace = value; }
	}

	public bool BoolNewCuboidPlace
	{
	    get { return this.boolNewCuboidPlace; }
	    set { this.boolNewCuboidPlace = value; }
	}

	#endregion		

	#region Add/Delete methods

	/// <summary>
	/// Each add method returns false, adding nothing, when its type's cap is reached or when a
	/// probe Cuboid with the same bounds hits anything, including the room border.
	/// </summary>
	public bool addStone(float x, float y, float z, float size)
	{
	    //Check if maximum number of stones has been reached.
            if (listCuboids[TYPE_STONE].Count >= NB_STONES_MAX)
                return false;

            //New cuboid must not overlap any another cuboid or be out of a defined area.
            if (checkCollisionsCuboid(new Cuboid(x, y, z, size, size, size)).Count != 0)
                return false;

            //Add object
	    listCuboids[TYPE_STONE].Add(new Stone(x, y, z, size));

	    return true;
	}

	public bool addPilar(float x, float y, float z, float sXZ, float sY)
        {
            //Check if maximum number of pilars has been reached.
             if (listCuboids[TYPE_PILAR].Count >= NB_PILARS_MAX)
                return false;

            //Check if there are collisions with other objects
	     if (checkCollisionsCuboid(new Cuboid(x, y, z, sXZ, sY, sXZ)).Count != 0)
                return false;

            //Add object
	    listCuboids[TYPE_PILAR].Add(new Pilar(x, y, z, sXZ, sY));

	    return true;
	}

	public bool addFloor(float x, float y, float z, float sX, float sY, float sZ)
	{
	    //Check if maximum number of floors has been reached.
	     if (listCuboids[TYPE_FLOOR].Count >= NB_FLOORS_MAX)
                return false;

            //Check if there are collisions with other objects
	     if (checkCollisionsCuboid(new Cuboid(x, y, z, sX, sY, sZ)).Count != 0)
                return false;

            //Add object
	    listCuboids[TYPE_FLOOR].Add(new Floor(x, y, z, sX, sY, sZ));

	    return true;
	}

	public bool addStair(float x, float y, float z, float sX, float sY, float sZ)
	{
	    //Check if maximum number of stairs has been reached.
             if (listCuboids[TYPE_STAIR].Count >= NB_STAIRS_MAX)
                return false;

            //Check if there are collisions with other objects
	     if (checkCollisionsCuboid(new Cuboid(x, y, z, sX, sY, sZ)).Count != 0)
                return false;

            //Add object
	    listCuboids[TYPE_STAIR].Add(new Stairs(x, y, z, sX, sY, sZ));

	    return true;
	}

	public bool deleteCuboid(ObjectID deletedObject)
	{
	    if (listCuboids.Length <= deletedObject.Type || deletedObject.Type == -1)
            {
                System.Console.Out.WriteLine("Object to delete has unacceptable type.");
                return false;
            }

            if (listCuboids[deletedObject.Type].Count <= deletedObject.Index)
            {
                System.Console.Out.WriteLine("Object to delete has unacceptable index.");
                return false;
            }

	    // RemoveAt shifts every later object of the same type down one index, so any ObjectID held
	    // elsewhere with a higher index, such as activeObject or a fallingObjects entry, now names
	    // a different object.
	    listCuboids[deletedObject.Type].RemoveAt(deletedObject.Index);

	    return true;	
	}

	#endregion

	#region Ctor, Load and Draw

	public SceneManager()
	{
	    // préparation du tableau listCuboids, et des listes
            listCuboids = new List<Cuboid>[NB_TYPES];
            // Every type slot gets an empty list, so later lookups by type code never meet a null
            // entry.
            listCuboids[TYPE_STONE] = new List<Cuboid>();
            listCuboids[TYPE_PILAR] = new List<Cuboid>();
            listCuboids[TYPE_FLOOR] = new List<Cuboid>();
            listCuboids[TYPE_STAIR] = new List<Cuboid>();

            // préparation des variables inter-méthodes
            this.activeObject.Type = -1;
            this.activeObject.Index = 0;
            this.grabbed = false;
	}


	/// <summary>
	/// Loads a .x mesh and fills the caller's ref fields with its materials, textures,
	/// bounding-sphere centre and radius. If the file has no materials, the material and texture
	/// arrays are left as passed in.
	/// </summary>
	public void LoadMesh(Device device, string filename,
	    ref Mesh mesh, ref Material[] meshmaterials, ref Texture[] meshtextures,
	    ref Vector3 meshcenter, ref float meshradius)
	{
	    //load : load mesh and return material and texture info in extmaterial[] table.
	    ExtendedMaterial[] extmaterial;
            mesh = Mesh.FromFile(filename, MeshFlags.Managed, device, out extmaterial);

	    //retrieve test there's not 0 materials
	    if ((extmaterial != null) && (extmaterial.Length > 0))
            {
                //end textures and materials used for the loaded mesh
                meshmaterials = new Material[extmaterial.Length];
                meshtextures = new Texture[extmaterial.Length];

                //check every material loaded
                for (int i = 0; i < extmaterial.Length; i++)
                {

                    meshmaterials[i] = extmaterial[i].Material3D;
                    // Ambient copies Diffuse so that ambient light tints each subset in its own
                    // colour.
                    meshmaterials[i].Ambient = meshmaterials[i].Diffuse;
                    
		    //check if there is a texture for this material
                    if ((extmaterial[i].TextureFilename != null) && (extmaterial[i].TextureFilename != string.Empty))
                    {
                        // Texture file names are resolved under the Textures folder. A material
                        // without one keeps a null slot, which DrawMesh passes to SetTexture so
                        // that subset is drawn untextured.
                        meshtextures[i] = TextureLoader.FromFile(device, "Textures\\" + extmaterial[i].TextureFilename);
                    }
                }
            }

	    //clone the mesh to see specific items for texture and materials
            Mesh loadedMesh = mesh;
            // Cloning into a position, normal and one-texture-coordinate format gives
            // ComputeNormals a normal slot to fill. The first mesh is disposed because only the
            // clone is kept.
            mesh = mesh.Clone(mesh.Options.Value, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, device);
            loadedMesh.Dispose();

	    //compute normals for the mesh
	    mesh.ComputeNormals();

	    //discover mesh radius and center
	    VertexBuffer meshVertexBuffer = mesh.VertexBuffer;
	    // Locking with offset and size 0 maps the whole vertex buffer for the bounding-sphere
	    // pass, and the buffer is unlocked straight after.
	    GraphicsStream meshvertices = meshVertexBuffer.Lock(0,0,LockFlags.None);
	    meshradius = Geometry.ComputeBoundingSphere(
		meshvertices, 
		mesh.NumberVertices, 
		mesh.VertexFormat, 
		out meshcenter);
	    meshVertexBuffer.Unlock();
	}


	/// <summary>
	/// Subset i is drawn with material i and texture i under whatever World transform the caller
	/// has set; meshtextures must be at least as long as meshmaterials.
	/// </summary>
	public void DrawMesh(Device device, Mesh mesh, Material[] meshmaterials, Texture[] meshtextures)
	{
	    //Draw a mesh with already defined transformation

	    //draw the portion of the mesh for all possible materials
	    for (int index = 0; index < meshmaterials.Length; index++)
            {
                device.Material = meshmaterials[index];
                device.SetTexture(0, meshtextures[index]);
                mesh.DrawSubset(index);
            }	    
	}

	#endregion

	#region Auxiliary methods

	/// <summary>
	/// Returns one ObjectID per problem: (-1, 0) first when the cuboid leaves the room, then (type,
	/// index) for each listed cuboid it overlaps. An empty list means the place is free; for
	/// instance X = 3.5 with SizeX = 1 reaches 4.5, past BORDER_MAX_X = 4.
	/// </summary>
	public List<ObjectID> checkCollisionsCuboid(Cuboid cuboid)
        {
	    List<ObjectID> collisionList = new List<ObjectID>();

            //Check collisions with the "room"
            if (cuboid.X < BORDER_MIN_X || cuboid.Y < BORDER_MIN_Y || cuboid.Z < BORDER_MIN_Z || cuboid.X + cuboid.SizeX > BORDER_MAX_X || cuboid.Y + cuboid.SizeY > BORDER_MAX_Y || cuboid.Z + cuboid.SizeZ > BORDER_MAX_Z)
            {
                collisionList.Add(new ObjectID(-1,0));
            }

            for (int i = 0; i < NB_TYPES; i++)
                for (int j = 0; j < listCuboids[i].Count; j++)
                {
                    if (cuboid.checkIfOverlapped(listCuboids[i][j]))
                        collisionList.Add(new ObjectID(i, j));
                }
	    return collisionList;
	}

	/// <summary>
	/// Each type is drawn in turn as mesh, shadow, then a selection box when both activeObject's
	/// type and index match. The placement preview is drawn last, and the method always returns
	/// true.
	/// </summary>
	public bool drawScene(Device device)
        {
	    //draw all Meshes

	    for(int i =0; i < listCuboids[TYPE_STONE].Count ; i++)
            {
		//Draw Cuboid
		((Stone)listCuboids[TYPE_STONE][i]).drawStone(device,this);
		((Stone)listCuboids[TYPE_STONE][i]).drawCuboidShadow(device,this);

		//Draw Select-Cuboid if needed
		if(i == this.activeObject.Index && this.activeObject.Type == TYPE_STONE)
                {   
		    if(this.grabbed) listCuboids[TYPE_STONE][i].drawSelect(device, this, Color.Purple.ToArgb());
		    else listCuboids[TYPE_STONE][i].drawSelect(device, this, Color.Blue.ToArgb());
	    	}
	    }

	    for (int i = 0; i < listCuboids[TYPE_PILAR].Count; i++)
            {
                //Draw Cuboid
                ((Pilar)listCuboids[TYPE_PILAR][i]).drawPilar(device,this);
		((Pilar)listCuboids[TYPE_PILAR][i]).drawCuboidShadow(device,this);

                //Draw Select-Cuboid if needed
                if (i == this.activeObject.Index && this.activeObject.Type == TYPE_PILAR)
                {
		    if(this.grabbed) listCuboids[TYPE_PILAR][i].drawSelect(device, this, Color.Purple.ToArgb());
		    else listCuboids[TYPE_PILAR][i].drawSelect(device, this, Color.Blue.ToArgb());
                }
            }


	    for (int i = 0; i < listCuboids[TYPE_FLOOR].Count; i++)
            {
                //Draw Cuboid
                ((Floor)listCuboids[TYPE_FLOOR][i]).drawFloor(device,this);
		((Floor)listCuboids[TYPE_FLOOR][i]).drawCuboidShadow(device,this);

                //Draw Select-Cuboid if needed
                if (i == this.activeObject.Index && this.activeObject.Type == TYPE_FLOOR)
                {
		    if(this.grabbed) listCuboids[TYPE_FLOOR][i].drawSelect(device, this, Color.Purple.ToArgb());
		    else listCuboids[TYPE_FLOOR][i].drawSelect(device, this, Color.Blue.ToArgb());
                }
            }

	    for (int i = 0; i < listCuboids[TYPE_STAIR].Count; i++)
            {
                //Draw Cuboid
                ((Stairs)listCuboids[TYPE_STAIR][i]).drawStairs(device,this);
		((Stairs)listCuboids[TYPE_STAIR][i]).drawCuboidShadow(device,this);

                //Draw Select-Cuboid if needed
                if (i == this.activeObject.Index && this.activeObject.Type == TYPE_STAIR)
                {
		    if(this.grabbed) listCuboids[TYPE_STAIR][i].drawSelect(device, this, Color.Purple.ToArgb());
		    else listCuboids[TYPE_STAIR][i].drawSelect(device, this, Color.Blue.ToArgb());
                }
            }

	    if(this.newCuboidPlace != null)
            {
                if(boolNewCuboidPlace) newCuboidPlace.drawSelect(device, this, Color.Green.ToArgb());
                else newCuboidPlace.drawSelect(device, this, Color.Red.ToArgb());
            }

	    return true;
	}

	/// <summary>
	/// Keys Z, Q, S, D, E and X map to orientation codes 4, 1, 5, 0, 2 and 3, which
	/// Cuboid.moveCuboid interprets, each step MOVEMENT_KEYBOARD long. Nothing moves while no
	/// object is selected, and X shares code 3 with fallCuboid.
	/// </summary>
	public void moveSelectedObject(Keys keyCode)
        {

            //moving keyboard : test for each movement
            if (keyCode == Keys.Z && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,4, MOVEMENT_KEYBOARD);
            }

            if (keyCode == Keys.Q && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,1, MOVEMENT_KEYBOARD);
            }

            if (keyCode == Keys.S && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,5, MOVEMENT_KEYBOARD);
            }

            if (keyCode == Keys.D && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,0, MOVEMENT_KEYBOARD);
            }

            if (keyCode == Keys.E && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,2, MOVEMENT_KEYBOARD);
            }
            
            if (keyCode == Keys.X && activeObject.Type != -1)
            {
                listCuboids[activeObject.Type][activeObject.Index].moveCuboid(this,3, MOVEMENT_KEYBOARD);
            }
        }


	/// <summary>
	/// Method to find the first Mesh intercepted by the Vector ray.
	/// </summary>
	public ObjectID FirstInterceptedObject(Vector3 near, Vector3 far)
	{
	    //final veridic ObjectID
	    ObjectID finalOID = new ObjectID(-1,0);

	    //double test for the first object.
	    double minimalDistance = double.MaxValue;

	    //for all objects
	    for (int i = 0; i < listCuboids.Length; i++)
            {
                for (int j = 0; j < listCuboids[i].Count; j++)
                {
                    // detectIntersection gives a distance along the near-far ray, or -1 for a
                    // miss. The strict comparison keeps the first of equally near hits, and (-1,
                    // 0) is returned when nothing is hit.
                    double distance = listCuboids[i][j].detectIntersection(near, far);

			//keep the cuboid which encompasses the minimal distance from near and far.
			if (distance < minimalDistance && distance != -1)
                    	{
                        	finalOID = new ObjectID(i, j);
                        	minimalDistance = distance;
                    	}
                }
            }

	    return finalOID;
	}


        /// <summary>
        /// Moves every listed object down one MOVEMENT_FALL step using orientation 3. An object
        /// whose moveCuboid returns false is dropped from the list, and i-- keeps the next entry
        /// from being skipped. Returns true only once the list is empty.
        /// </summary>
        public bool fallCuboid(List<ObjectID> fallingObjects)
        {
            for(int i = 0; i < fallingObjects.Count; i++)
            {
                bool collision = listCuboids[fallingObjects[i].Type][fallingObjects[i].Index].moveCuboid(this, 3, MOVEMENT_FALL);
                if (!collision)
                {
                    fallingObjects.RemoveAt(i);
                    i--;
                }
                
            } 
            if (fallingObjects.Count == 0)
                return true;
            else
                return false;
        }


	/// <summary>
	/// Reorders the list by rising Y: each object's slot is the number of objects strictly below
	/// it, so Y values 2, 0, 1 give slots 2, 0, 1 and the list becomes the Y = 0, 1, 2 objects.
	/// Equal Y values give the same count, and the while loop moves a later one on to the next
	/// empty (null) slot. fallCuboid therefore moves lower objects before those above them.
	/// </summary>
	public void sortListFallingObjects(List<ObjectID> fallingObjects)
	{
            ObjectID[] fallingOrder = new ObjectID[fallingObjects.Count];

            for(int i = 0; i < fallingObjects.Count; i++)
            {
                int numCase = 0;
                for(int j = 0; j < fallingObjects.Count; j++)
                {
                    if(compareY(fallingObjects[i],fallingObjects[j]) < 0) numCase++;
                }

                while(fallingOrder[numCase] != null) numCase++;

                fallingOrder[numCase] = fallingObjects[i];
            }

            fallingObjects.Clear();

            for (int  i = 0; i < fallingOrder.Length; i++)
                fallingObjects.Add(fallingOrder[i]);

	}

	/// <summary>
	/// Returns 1 when the first object is lower, -1 when it is higher and 0 on equal Y; this is the
	/// reverse of an ascending comparer, so a negative result means id1 sits above id2.
	/// </summary>
	public int compareY(ObjectID id1, ObjectID id2)
	{
	    if(listCuboids[id1.Type][id1.Index].Y < listCuboids[id2.Type][id2.Index].Y) return 1;
	    if(listCuboids[id1.Type][id1.Index].Y > listCuboids[id2.Type][id2.Index].Y) return -1;
	    return 0;
	}


	#endregion

    }
}
