/*
 * Models an axis-aligned box by its minimum corner and its extents along X, Y and Z. It provides
 * collision-aware movement, Direct3D drawing of a selection outline and of shadows, and ray
 * picking. moveCuboid tests the slab just beyond the face it moves toward through
 * SceneManager.checkCollisionsCuboid. On a hit, it hands the first obstacle to
 * resolveCollisionsCuboid, which places the box against that obstacle with a 0.001 gap and
 * recurses when something nearer is in the way. drawSelect outlines the box with bars drawn by
 * drawCuboidSelection, drawCuboidShadow uses detectsCuboidsBelow, and detectIntersection runs
 * GetInterSect on each face with getNormal, Cross3 and PointInSquare.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Master_Builder
{
    /// <summary>
    /// Holds position and size as plain mutable fields; every method reads them directly, and the
    /// move methods overwrite x, y or z in place.
    /// </summary>
    public class Cuboid
    {
        /// <summary>
        /// Thickness of each selection bar and the distance it sits outside the box; with 0.03, a
        /// bar along an edge runs from 0.03 outside the faces up to the faces themselves.
        /// </summary>
        private const float SELECTION_SPACE = 0.03f;
        /// <summary>
        /// Minimum corner of the box: every method treats the box as running from x to x + sizeX,
        /// and likewise for y and z, so the sizes act as extents in the positive direction.
        /// </summary>
        private float x, y, z;
        private float sizeX, sizeY, sizeZ;

        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }
        public float Z
        {
            get { return z; }
            set { z = value; }
        }
        public float SizeX
        {
            get { return sizeX; }
            set { sizeX = value; }
        }
        public float SizeY
        {
            get { return sizeY; }
            set { sizeY = value; }
        }
        public float SizeZ
        {
            get { return sizeZ; }
            set { sizeZ = value; }
        }

        /// <summary>
        /// The first three arguments give the minimum corner and the last three the extents; no
        /// check is made on their sign or size.
        /// </summary>
        public Cuboid(float origX, float origY, float origZ, float sX, float sY, float sZ)
        {
            x = origX;
            y = origY;
            z = origZ;
            sizeX = sX;
            sizeY = sY;
            sizeZ = sZ;
        }

        /// <summary>
        /// Interval test on each axis with inclusive ends: it returns false as soon as one box lies
        /// wholly past the other on some axis, so boxes that only share a face, edge or corner
        /// count as overlapping. For example, x = 0 and sizeX = 1 against c.x = 1 and c.sizeX = 1
        /// passes the X test, because 0 &gt; 2 and 1 &lt; 1 are both false.
        /// </summary>
        public bool checkIfOverlapped(Cuboid c)
        {
            if (x > (c.x + c.sizeX) || (x + sizeX) < c.x) return false;
            if (y > (c.y + c.sizeY) || (y + sizeY) < c.y) return false;
            if (z > (c.z + c.sizeZ) || (z + sizeZ) < c.z) return false;
            return true;
        }

        /// <summary>
        /// Moves the box by movementSize in the direction chosen by orientation: 0 and 1 are +X and
        /// -X, 2 and 3 are +Y and -Y, 4 and 5 are +Z and -Z. It returns true when the whole step
        /// was free; otherwise the box is pushed against the first obstacle found, and the result
        /// is false even if the box moved.
        /// </summary>
        public bool moveCuboid(SceneManager sceneManager, int orientation, float movementSize)
        {
            Cuboid c2 = null;
            List<ObjectID> collisions = null;

            switch (orientation)
            {
                case 0: //derecha
                    // The probe covers the space the box would sweep through. It starts 0.001 past
                    // the right face and is 0.001 shorter than the step, so it does not share the
                    // box's own face, which the inclusive overlap test would count. With x = 1,
                    // sizeX = 2 and a step of 0.5, the probe spans 3.001 to 3.5, and if it is
                    // clear x becomes 1.5.
                    c2 = new Cuboid(x + sizeX + 0.001f, y, z, movementSize - 0.001f, sizeY, sizeZ);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        x += movementSize;
                        // Rounding to three decimals keeps the coordinate on the same 0.001 grid
                        // that the probes and gaps use, so repeated float additions do not drift.
                        x = (float)Math.Round(x, 3);
                    }
                    break;
                case 1: //izquierda
                    // For a step toward -X the probe lies just below x: with x = 1 and a step of
                    // 0.5 it spans 0.5 to 0.999, stopping 0.001 short of the left face.
                    c2 = new Cuboid(x - movementSize, y, z, movementSize - 0.001f, sizeY, sizeZ);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        x -= movementSize;
                        x = (float)Math.Round(x, 3);
                    }
                    break;
                case 2: //arriba
                    // Same construction on Y: the probe starts 0.001 above the top face and
                    // reaches y + sizeY + movementSize.
                    c2 = new Cuboid(x, y + sizeY + 0.001f, z, sizeX, movementSize - 0.001f, sizeZ);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        y += movementSize;
                        y = (float)Math.Round(y, 3);
                    }
                    break;
                case 3: //abajo
                    // The downward probe runs from y - movementSize up to 0.001 below the bottom
                    // face.
                    c2 = new Cuboid(x, y - movementSize, z, sizeX, movementSize - 0.001f, sizeZ);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        y -= movementSize;
                        y = (float)Math.Round(y, 3);
                    }
                    break;
                case 4: //fondo
                    // The Z probes mirror the X ones, with this slab placed beyond the far face z
                    // + sizeZ.
                    c2 = new Cuboid(x, y, z + sizeZ + 0.001f, sizeX, sizeY, movementSize - 0.001f);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        z += movementSize;
                        z = (float)Math.Round(z, 3);
                    }
                    break;
                case 5: //primer termino
                    // The probe runs from z - movementSize up to 0.001 before the near face z.
                    c2 = new Cuboid(x, y, z - movementSize, sizeX, sizeY, movementSize - 0.001f);
                    collisions = sceneManager.checkCollisionsCuboid(c2);
                    if (collisions.Count == 0)
                    {
                        z -= movementSize;
                        z = (float)Math.Round(z, 3);
                    }
                    break;
            }

            // Only the first reported collision is handed on; the resolving step checks the
            // remaining path again and recurses if another object is nearer.
            if (collisions.Count > 0)
            {
                resolveCollisionsCuboid(sceneManager, orientation, collisions[0]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places the box against collObj on the side named by orientation, leaving a 0.001 gap. It
        /// first checks the strip between the box and the obstacle. If that strip is clear, the
        /// coordinate is set flush; otherwise the method calls itself with the first object found
        /// in the strip, so it works toward the nearest obstacle in that direction.
        /// </summary>
        public void resolveCollisionsCuboid(SceneManager sceneManager, int orientation, ObjectID collObj)
        {
            Cuboid collCuboid, testCuboid;
            // Starts empty so that an orientation outside 0 to 5 leaves the box unchanged and ends
            // without recursion.
            List<ObjectID> resolvedCollisions = new List<ObjectID>();

            switch (orientation)
            {
                case 0: //derecha
                    // A Type of -1 has no entry in listCuboids. The obstacle is built instead as a
                    // slab 0.001 thick at ConstantesProyecto.X_MAX_OBJECT_BUILD,
                    // Y_MAX_OBJECT_BUILD high and spanning 8 units of Z from -3.
                    if (collObj.Type == -1)
                    {
                        collCuboid = new Cuboid(ConstantesProyecto.X_MAX_OBJECT_BUILD, 0f, -3f, 0.001f, ConstantesProyecto.Y_MAX_OBJECT_BUILD, 8f);
                    }
                    else
                    {
                        // Other obstacles are looked up with Type as the list index in listCuboids
                        // and Index as the position in that list, the same pair that
                        // detectsCuboidsBelow records.
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // The strip runs from 0.001 past this box's right face to 0.001 before the
                    // obstacle's left face. Example: x = 1, sizeX = 2 and an obstacle at X = 3.4
                    // give a strip starting at 3.001 with width 0.398; if it is clear, x becomes
                    // 3.4 - 2 - 0.001 = 1.399.
                    testCuboid = new Cuboid(x + sizeX + 0.001f, y, z, collCuboid.X - x - sizeX - 0.002f, sizeY, sizeZ);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        x = collCuboid.X - sizeX - 0.001f;
                        x = (float)Math.Round(x, 3);
                    }
                    break;
                case 1: //izquierda
                    if (collObj.Type == -1)
                    {
                        // For -1 on the -X side, the slab sits at the negated X limit, shifted
                        // further by X_CORRECTION_COLLISION.
                        collCuboid = new Cuboid(-ConstantesProyecto.X_MAX_OBJECT_BUILD - ConstantesProyecto.X_CORRECTION_COLLISION, 0f, -3f,
                            0.001f, ConstantesProyecto.Y_MAX_OBJECT_BUILD, 8f);
                    }
                    else
                    {
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // The strip runs from 0.001 past the obstacle's right face to 0.001 before
                    // this box's left face; if it is clear, x is set 0.001 to the right of the
                    // obstacle.
                    testCuboid = new Cuboid(collCuboid.x + collCuboid.sizeX + 0.001f, y, z, x - collCuboid.x - collCuboid.sizeX - 0.002f, sizeY, sizeZ);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        x = collCuboid.x + collCuboid.sizeX + 0.001f;
                        x = (float)Math.Round(x, 3);
                    }
                    break;
                case 2: //arriba
                    if (collObj.Type == -1)
                    {
                        // For -1 upward, the slab is a thin horizontal sheet at Y_MAX_OBJECT_BUILD
                        // covering X from -X_MAX_OBJECT_BUILD to +X_MAX_OBJECT_BUILD.
                        collCuboid = new Cuboid(-ConstantesProyecto.X_MAX_OBJECT_BUILD, ConstantesProyecto.Y_MAX_OBJECT_BUILD, -3f, ConstantesProyecto.X_MAX_OBJECT_BUILD*2,
                            0.001f, 8f);
                    }
                    else
                    {
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // The strip lies between this box's top and the obstacle's bottom; if it is
                    // clear, the top is placed 0.001 below the obstacle.
                    testCuboid = new Cuboid(x, y + sizeY + 0.001f, z, sizeX, collCuboid.y - y - sizeY - 0.002f, sizeZ);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        y = collCuboid.y - sizeY - 0.001f;
                        y = (float)Math.Round(y, 3);
                    }
                    break;
                case 3: //abajo
                    if (collObj.Type == -1)
                    {
                        // For -1 downward, the horizontal sheet sits at -Y_CORRECTION_COLLISION.
                        collCuboid = new Cuboid(-ConstantesProyecto.X_MAX_OBJECT_BUILD, -ConstantesProyecto.Y_CORRECTION_COLLISION, -3f, ConstantesProyecto.X_MAX_OBJECT_BUILD*2,
                            0.001f, 8f);
                    }
                    else
                    {
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // The strip lies between the obstacle's top and this box's bottom; if it is
                    // clear, the bottom is placed 0.001 above the obstacle's top.
                    testCuboid = new Cuboid(x, collCuboid.y + collCuboid.sizeY + 0.001f, z, sizeX, y - collCuboid.y - collCuboid.sizeY - 0.002f, sizeZ);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        y = collCuboid.y + collCuboid.sizeY + 0.001f;
                        y = (float)Math.Round(y, 3);
                    }
                    break;
                case 4: //fondo
                    if (collObj.Type == -1)
                    {
                        // For -1 toward +Z, the slab is a vertical sheet at z = 5.
                        collCuboid = new Cuboid(-ConstantesProyecto.X_MAX_OBJECT_BUILD, 0f, 5f,
                        ConstantesProyecto.X_MAX_OBJECT_BUILD*2, ConstantesProyecto.Y_MAX_OBJECT_BUILD, 0.001f);
                    }
                    else
                    {
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // Same strip-then-place pattern as the X cases, here along Z toward larger
                    // values.
                    testCuboid = new Cuboid(x, y, z + sizeZ + 0.001f, sizeX, sizeY, collCuboid.z - z - sizeZ - 0.002f);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        z = collCuboid.z - sizeZ - 0.001f;
                        z = (float)Math.Round(z, 3);
                    }
                    break;
                case 5: //primer termino
                    if (collObj.Type == -1)
                    {
                        // For -1 toward -Z, the sheet starts at z = -3.001, so its face toward the
                        // box lies at -3.0.
                        collCuboid = new Cuboid(-ConstantesProyecto.X_MAX_OBJECT_BUILD, 0f, -3.001f,
                        ConstantesProyecto.X_MAX_OBJECT_BUILD*2, ConstantesProyecto.Y_MAX_OBJECT_BUILD, 0.001f);
                    }
                    else
                    {
                        collCuboid = sceneManager.listCuboids[collObj.Type][collObj.Index];
                    }
                    // The strip lies between the obstacle's far face and this box's near face; if
                    // it is clear, z is set 0.001 beyond the obstacle.
                    testCuboid = new Cuboid(x, y, collCuboid.z + collCuboid.sizeZ + 0.001f, sizeX, sizeY, z - collCuboid.z - collCuboid.sizeZ - 0.002f);
                    resolvedCollisions = sceneManager.checkCollisionsCuboid(testCuboid);
                    if (resolvedCollisions.Count == 0)
                    {
                        z = collCuboid.z + collCuboid.sizeZ + 0.001f;
                        z = (float)Math.Round(z, 3);
                    }
                    break;
            }
            // Recursion stops once a strip is clear. Each recursive call targets an object found
            // inside the strip, which lies between the box and the previous obstacle.
            if (resolvedCollisions.Count > 0)
            {
                resolveCollisionsCuboid(sceneManager, orientation, resolvedCollisions[0]);
            }
        }

        /// <summary>
        /// Outlines the box with twelve bars of square cross-section SELECTION_SPACE, one along
        /// each edge. Each bar sits just outside the box and is lengthened by SELECTION_SPACE at
        /// both ends, so the bars meet at the corners. The first four run along Z, the next four
        /// along Y and the last four along X.
        /// </summary>
        public void drawSelect(Device device, SceneManager sceneManager, int color)
        {
            // Bar along Z at the edge (x, y): it starts SELECTION_SPACE before x, y and z, and its
            // length sizeZ + 2 * SELECTION_SPACE overshoots both ends of the box.
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y - SELECTION_SPACE, Z - SELECTION_SPACE, SELECTION_SPACE, SELECTION_SPACE, sizeZ + (SELECTION_SPACE * 2), color);
            drawCuboidSelection(device, sceneManager, X + sizeX, Y - SELECTION_SPACE, Z - SELECTION_SPACE, SELECTION_SPACE, SELECTION_SPACE, sizeZ + (SELECTION_SPACE * 2), color);
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y + sizeY, Z - SELECTION_SPACE, SELECTION_SPACE, SELECTION_SPACE, sizeZ + (SELECTION_SPACE * 2), color);
            drawCuboidSelection(device, sceneManager, X + sizeX, Y + sizeY, Z - SELECTION_SPACE, SELECTION_SPACE, SELECTION_SPACE, sizeZ + (SELECTION_SPACE * 2), color);

            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y - SELECTION_SPACE, Z - SELECTION_SPACE, SELECTION_SPACE, sizeY + (SELECTION_SPACE * 2), SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X + sizeX, Y - SELECTION_SPACE, Z - SELECTION_SPACE, SELECTION_SPACE, sizeY + (SELECTION_SPACE * 2), SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y - SELECTION_SPACE, Z + sizeZ, SELECTION_SPACE, sizeY + (SELECTION_SPACE * 2), SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X + sizeX, Y - SELECTION_SPACE, Z + sizeZ, SELECTION_SPACE, sizeY + (SELECTION_SPACE * 2), SELECTION_SPACE, color);

            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y - SELECTION_SPACE, Z - SELECTION_SPACE, sizeX + (SELECTION_SPACE * 2), SELECTION_SPACE, SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y + sizeY, Z - SELECTION_SPACE, sizeX + (SELECTION_SPACE * 2), SELECTION_SPACE, SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y - SELECTION_SPACE, Z + sizeZ, sizeX + (SELECTION_SPACE * 2), SELECTION_SPACE, SELECTION_SPACE, color);
            drawCuboidSelection(device, sceneManager, X - SELECTION_SPACE, Y + sizeY, Z + sizeZ, sizeX + (SELECTION_SPACE * 2), SELECTION_SPACE, SELECTION_SPACE, color);

        }
        /// <summary>
        /// Draws the six faces of a box given by its minimum corner and extents. Each face is a
        /// four-vertex triangle strip, so two triangles, with a flat normal pointing out of that
        /// face and one shared color. The parameters hide the fields of the same names, so
        /// everything here uses the passed values, not this box's own.
        /// </summary>
        public void drawCuboidSelection(Device device, SceneManager sceneManager, float x, float y, float z, float sizeX, float sizeY, float sizeZ, int color)
        {
            CustomVertex.PositionNormalColored[] myVertices = new CustomVertex.PositionNormalColored[4];
            CustomVertex.PositionNormalColored[] myVertices2 = new CustomVertex.PositionNormalColored[4];
            CustomVertex.PositionNormalColored[] myVertices3 = new CustomVertex.PositionNormalColored[4];
            CustomVertex.PositionNormalColored[] myVertices4 = new CustomVertex.PositionNormalColored[4];
            CustomVertex.PositionNormalColored[] myVertices5 = new CustomVertex.PositionNormalColored[4];
            CustomVertex.PositionNormalColored[] myVertices6 = new CustomVertex.PositionNormalColored[4];
            // myVertices is the face at z (normal -Z) and myVertices2 the face at z + sizeZ (+Z).
            // myVertices5 is the face at x (-X) and myVertices6 the face at x + sizeX (+X).
            // myVertices4 is the bottom at y (-Y) and myVertices3 the top at y + sizeY (+Y).
            myVertices[0].Position = new Vector3(x, y, z);
            myVertices[1].Position = new Vector3(x, y + sizeY, z);
            myVertices[2].Position = new Vector3(x + sizeX, y, z);
            myVertices[3].Position = new Vector3(x + sizeX, y + sizeY, z);
            myVertices2[0].Position = new Vector3(x, y, z + sizeZ);
            myVertices2[1].Position = new Vector3(x + sizeX, y, z + sizeZ);
            myVertices2[2].Position = new Vector3(x, y + sizeY, z + sizeZ);
            myVertices2[3].Position = new Vector3(x + sizeX, y + sizeY, z + sizeZ);
            // The indices are filled out of order here; the index order sets the winding of the
            // strip's triangles, so swapping entries reverses which way the face winds.
            myVertices5[0].Position = new Vector3(x, y, z);
            myVertices5[2].Position = new Vector3(x, y + sizeY, z);
            myVertices5[1].Position = new Vector3(x, y, z + sizeZ);
            myVertices5[3].Position = new Vector3(x, y + sizeY, z + sizeZ);
            myVertices6[0].Position = new Vector3(x + sizeX, y, z);
            myVertices6[1].Position = new Vector3(x + sizeX, y + sizeY, z);
            myVertices6[2].Position = new Vector3(x + sizeX, y, z + sizeZ);
            myVertices6[3].Position = new Vector3(x + sizeX, y + sizeY, z + sizeZ);
            myVertices4[0].Position = new Vector3(x, y, z);
            myVertices4[1].Position = new Vector3(x + sizeX, y, z);
            myVertices4[2].Position = new Vector3(x, y, z + sizeZ);
            myVertices4[3].Position = new Vector3(x + sizeX, y, z + sizeZ);
            myVertices3[0].Position = new Vector3(x, y + sizeY, z);
            myVertices3[2].Position = new Vector3(x + sizeX, y + sizeY, z);
            myVertices3[1].Position = new Vector3(x, y + sizeY, z + sizeZ);
            myVertices3[3].Position = new Vector3(x + sizeX, y + sizeY, z + sizeZ);
            myVertices[0].Normal = new Vector3(0, 0, -1);
            myVertices[1].Normal = new Vector3(0, 0, -1);
            myVertices[2].Normal = new Vector3(0, 0, -1);
            myVertices[3].Normal = new Vector3(0, 0, -1);
            myVertices2[0].Normal = new Vector3(0, 0, 1);
            myVertices2[1].Normal = new Vector3(0, 0, 1);
            myVertices2[2].Normal = new Vector3(0, 0, 1);
            myVertices2[3].Normal = new Vector3(0, 0, 1);
            myVertices5[0].Normal = new Vector3(-1, 0, 0);
            myVertices5[2].Normal = new Vector3(-1, 0, 0);
            myVertices5[1].Normal = new Vector3(-1, 0, 0);
            myVertices5[3].Normal = new Vector3(-1, 0, 0);
            myVertices6[0].Normal = new Vector3(1, 0, 0);
            myVertices6[1].Normal = new Vector3(1, 0, 0);
            myVertices6[2].Normal = new Vector3(1, 0, 0);
            myVertices6[3].Normal = new Vector3(1, 0, 0);
            myVertices4[0].Normal = new Vector3(0, -1, 0);
            myVertices4[1].Normal = new Vector3(0, -1, 0);
            myVertices4[2].Normal = new Vector3(0, -1, 0);
            myVertices4[3].Normal = new Vector3(0, -1, 0);
            myVertices3[0].Normal = new Vector3(0, 1, 0);
            myVertices3[2].Normal = new Vector3(0, 1, 0);
            myVertices3[1].Normal = new Vector3(0, 1, 0);
            myVertices3[3].Normal = new Vector3(0, 1, 0);

            myVertices[0].Color = color;
            myVertices[1].Color = color;
            myVertices[2].Color = color;
            myVertices[3].Color = color;
            myVertices2[0].Color = color;
            myVertices2[1].Color = color;
            myVertices2[2].Color = color;
            myVertices2[3].Color = color;
            myVertices3[0].Color = color;
            myVertices3[1].Color = color;
            myVertices3[2].Color = color;
            myVertices3[3].Color = color;
            myVertices4[0].Color = color;
            myVertices4[1].Color = color;
            myVertices4[2].Color = color;
            myVertices4[3].Color = color;
            myVertices5[0].Color = color;
            myVertices5[1].Color = color;
            myVertices5[2].Color = color;
            myVertices5[3].Color = color;
            myVertices6[0].Color = color;
            myVertices6[1].Color = color;
            myVertices6[2].Color = color;
            myVertices6[3].Color = color;

            // The vertex format must match the PositionNormalColored arrays before any of the six
            // draws.
            device.VertexFormat = CustomVertex.PositionNormalColored.Format;

            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices2);
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices3);
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices4);
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices5);
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices6);
        }

        /// <summary>
        /// Draws gray shadow quads for this box. The first is a flat quad under its full footprint
        /// at height Y_SHADOW_LEANING. Then, for each box beneath it, it draws a quad on that box's
        /// top, clipped to the shared footprint, plus vertical quads on the sides this box
        /// overhangs. The same four-vertex array is refilled for every quad.
        /// </summary>
        public void drawCuboidShadow(Device device, SceneManager sceneManager)
        {
            CustomVertex.PositionColored[] myVertices = new CustomVertex.PositionColored[4];

            // Ground quad at the fixed height Y_SHADOW_LEANING, covering x to x + sizeX by z to z
            // + sizeZ.
            myVertices[0].Position = new Vector3(X, ConstantesProyecto.Y_SHADOW_LEANING, Z);
            myVertices[1].Position = new Vector3(X, ConstantesProyecto.Y_SHADOW_LEANING, Z + SizeZ);
            myVertices[2].Position = new Vector3(X + SizeX, ConstantesProyecto.Y_SHADOW_LEANING, Z);
            myVertices[3].Position = new Vector3(X + SizeX, ConstantesProyecto.Y_SHADOW_LEANING, Z + SizeZ);
            myVertices[0].Color = System.Drawing.Color.Gray.ToArgb();
            myVertices[1].Color = System.Drawing.Color.Gray.ToArgb();
            myVertices[2].Color = System.Drawing.Color.Gray.ToArgb();
            myVertices[3].Color = System.Drawing.Color.Gray.ToArgb();
            device.VertexFormat = CustomVertex.PositionColored.Format;
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
            // Every box whose top is below this box's bottom and whose X and Z ranges meet it is
            // returned, not only the nearest, so shadows are drawn on each layer underneath.
            List<ObjectID> shadows = detectsCuboidsBelow(sceneManager);
            Cuboid c;
            for (int i = 0; i < shadows.Count; i++)
            {
                c = sceneManager.listCuboids[shadows[i].Type][shadows[i].Index];
                if (shadows[i].Type != ConstantesProyecto.INDEX_SHADOW_CUBOID) // No dibuja sombras entre sí
                {
                    // The top quad covers the intersection of the two footprints, raised
                    // Y_SHADOW_LEANING above c's top. With this box at x 1 to 3 and c at x 2 to 5,
                    // it spans x from max(1, 2) = 2 to min(3, 5) = 3.
                    myVertices[0].Position = new Vector3(Math.Max(x, c.x), c.y + c.sizeY + ConstantesProyecto.Y_SHADOW_LEANING, Math.Max(z, c.z));
                    myVertices[1].Position = new Vector3(Math.Max(x, c.x), c.y + c.sizeY + ConstantesProyecto.Y_SHADOW_LEANING, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[2].Position = new Vector3(Math.Min(x + sizeX, c.x + c.sizeX), c.y + c.sizeY + ConstantesProyecto.Y_SHADOW_LEANING, Math.Max(z, c.z));
                    myVertices[3].Position = new Vector3(Math.Min(x + sizeX, c.x + c.sizeX), c.y + c.sizeY + ConstantesProyecto.Y_SHADOW_LEANING, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[0].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[1].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[2].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[3].Color = System.Drawing.Color.Gray.ToArgb();
                    device.VertexFormat = CustomVertex.PositionColored.Format;
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
                }
                // When this box reaches past c on the -X side, a vertical quad covers c's full
                // height on that side. It is set X_CORRECTION_COLLISION outside c and limited to
                // the shared Z range. Boxes of type INDEX_CUBOID_GROUND_MAIN or
                // INDEX_SHADOW_CUBOID get no side quads.
                if (x < c.x && shadows[i].Type != ConstantesProyecto.INDEX_CUBOID_GROUND_MAIN && shadows[i].Type != ConstantesProyecto.INDEX_SHADOW_CUBOID)
                {
                    myVertices[0].Position = new Vector3(c.x - ConstantesProyecto.X_CORRECTION_COLLISION, c.y, Math.Max(z, c.z));
                    myVertices[1].Position = new Vector3(c.x - ConstantesProyecto.X_CORRECTION_COLLISION, c.y, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[2].Position = new Vector3(c.x - ConstantesProyecto.X_CORRECTION_COLLISION, c.y + c.sizeY, Math.Max(z, c.z));
                    myVertices[3].Position = new Vector3(c.x - ConstantesProyecto.X_CORRECTION_COLLISION, c.y + c.sizeY, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[0].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[1].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[2].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[3].Color = System.Drawing.Color.Gray.ToArgb();
                    device.VertexFormat = CustomVertex.PositionColored.Format;
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
                }
                // Same on c's +X side; vertices 1 and 2 are swapped compared with the -X quad,
                // which reverses the winding.
                if (x + sizeX > c.x + c.sizeX && shadows[i].Type != ConstantesProyecto.INDEX_CUBOID_GROUND_MAIN && shadows[i].Type != ConstantesProyecto.INDEX_SHADOW_CUBOID)
                {
                    myVertices[0].Position = new Vector3(c.x + c.sizeX + ConstantesProyecto.X_CORRECTION_COLLISION, c.y, Math.Max(z, c.z));
                    myVertices[2].Position = new Vector3(c.x + c.sizeX + ConstantesProyecto.X_CORRECTION_COLLISION, c.y, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[1].Position = new Vector3(c.x + c.sizeX + ConstantesProyecto.X_CORRECTION_COLLISION, c.y + c.sizeY, Math.Max(z, c.z));
                    myVertices[3].Position = new Vector3(c.x + c.sizeX + ConstantesProyecto.X_CORRECTION_COLLISION, c.y + c.sizeY, Math.Min(z + sizeZ, c.z + c.sizeZ));
                    myVertices[0].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[1].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[2].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[3].Color = System.Drawing.Color.Gray.ToArgb();
                    device.VertexFormat = CustomVertex.PositionColored.Format;
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
                }
                // Side quad on c's -Z face, limited to the shared X range and offset outward by
                // Z_CORRECTION_COLLISION.
                if (z < c.z && shadows[i].Type != ConstantesProyecto.INDEX_CUBOID_GROUND_MAIN && shadows[i].Type != ConstantesProyecto.INDEX_SHADOW_CUBOID)
                {
                    myVertices[0].Position = new Vector3(Math.Max(x, c.x), c.y, c.z - ConstantesProyecto.Z_CORRECTION_COLLISION);
                    myVertices[2].Position = new Vector3(Math.Min(x + sizeX, c.x + c.sizeX), c.y, c.z - ConstantesProyecto.Z_CORRECTION_COLLISION);
                    myVertices[1].Position = new Vector3(Math.Max(x, c.x), c.y + c.sizeY, c.z - ConstantesProyecto.Z_CORRECTION_COLLISION);
                    myVertices[3].Position = new Vector3(Math.Min(x + sizeX, c.x + c.sizeX), c.y + c.sizeY, c.z - ConstantesProyecto.Z_CORRECTION_COLLISION);
                    myVertices[0].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[1].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[2].Color = System.Drawing.Color.Gray.ToArgb();
                    myVertices[3].Color = System.Drawing.Color.Gray.ToArgb();
                    device.VertexFormat = CustomVertex.PositionColored.Format;
                    device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, myVertices);
                }
            }
        }

        /// <summary>
        /// Scans every list in listCuboids and returns an ObjectID(list index, position) for each
        /// box that passes two tests. Its X and Z ranges must meet this box's, and its top y +
        /// sizeY must lie strictly below this box's bottom y. With a non-negative sizeY this box
        /// never lists itself, since its top is not below its own bottom.
        /// </summary>
        public List<ObjectID> detectsCuboidsBelow(SceneManager sceneManager)
        {
            List<ObjectID> shadows = new List<ObjectID>();
            Cuboid auxC;
            bool distanceX, distanceZ;
            for (int k = 0; k < sceneManager.listCuboids.Length; k++)
            {
                for (int i = 0; i < sceneManager.listCuboids[k].Count; i++)
                {
                    auxC = sceneManager.listCuboids[k][i];
                    distanceX = distanceZ = false;
                    // Together the four alternatives accept any pair of closed intervals that
                    // meet: an end of this box inside auxC, or an end of auxC inside this box.
                    // Touching ranges, such as 0 to 1 against 1 to 2, count.
                    if ((x >= auxC.x && x <= auxC.x + auxC.sizeX) ||
                        (x + sizeX >= auxC.x && x + sizeX <= auxC.x + auxC.sizeX) ||
                        (x <= auxC.x && x + sizeX >= auxC.x) ||
                        (x + sizeX >= auxC.x + auxC.sizeX && x <= auxC.x + auxC.sizeX)) distanceX = true;

                    if ((z >= auxC.z && z <= auxC.z + auxC.sizeZ) ||
                        (z + sizeZ >= auxC.z && z + sizeZ <= auxC.z + auxC.sizeZ) ||
                        (z <= auxC.z && z + sizeZ >= auxC.z) ||
                        (z + sizeZ >= auxC.z + auxC.sizeZ && z <= auxC.z + auxC.sizeZ)) distanceZ = true;
                    if (distanceX && distanceZ)
                    {
                        // The comparison is strict: a box resting exactly on auxC's top is not
                        // counted as above it.
                        if (auxC.y + auxC.sizeY < y) shadows.Add(new ObjectID(k, i));
                    }
                }
            }
            return shadows;
        }


        /// <summary>
        /// Test if a ray intersects the cuboid
        /// </summary>
        /// <param name="p1">start point of ray</param>
        /// <param name="p2">end point of ray</param>
        /// <returns>distance from start point of ray, or Double.MaxValue</returns>
        public double detectIntersection(Vector3 p1, Vector3 p2)
        {
            // aux starts at Double.MaxValue, which is returned when no face is hit. The value is
            // the ray parameter t, a multiple of p2 - p1, so it equals a distance only when p2 -
            // p1 has length 1.
            double interSectDistance, aux = Double.MaxValue;

            // Face orientated to negative Z axis
            interSectDistance = GetInterSect(p1, p2, this.x, this.y, this.z, this.sizeX, this.sizeY, 0);
            // A face result of -1 is a miss and is skipped; keeping the smallest hit selects the
            // face the ray reaches first. Each call passes one zero size to mark the axis that
            // face is flat on.
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            // Face orientated to negative X axis
            interSectDistance = GetInterSect(p1, p2, this.x, this.y, this.z, 0, this.sizeY, this.sizeZ);
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            // Face orientated to negative Y axis
            interSectDistance = GetInterSect(p1, p2, this.x, this.y, this.z, this.sizeX, 0, this.sizeZ);
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            // Face orientated to positive Z axis
            interSectDistance = GetInterSect(p1, p2, this.x, this.y, this.z + this.sizeZ, this.sizeX, this.sizeY, 0);
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            // Face orientated to positive Y axis
            interSectDistance = GetInterSect(p1, p2, this.x, this.y + this.sizeY, this.z, this.sizeX, 0, this.sizeZ);
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            // Face orientated to positive X axis
            interSectDistance = GetInterSect(p1, p2, this.x + this.sizeX, this.y, this.z, 0, this.sizeY, this.sizeZ);
            if (interSectDistance < aux && interSectDistance != -1) aux = interSectDistance;

            return aux;
        }

        /// <summary>
        /// Test if a ray intersects the square
        /// </summary>
        /// <param name="p1">start point of ray</param>
        /// <param name="p2">end point of ray</param>
        /// <param name="sqX">corner of square</param>
        /// <param name="sqY">corner of square</param>
        /// <param name="sqZ">corner of square</param>
        /// <param name="sX">x length</param>
        /// <param name="sY">y length</param>
        /// <param name="sZ">z length</param>
        /// <returns>distance from start point of ray, or -1</returns>
        public double GetInterSect(Vector3 p1, Vector3 p2, double sqX, double sqY, double sqZ, double sX, double sY, double sZ)
        {
            // Zero-initialised, so if no size is zero all three corners stay at the origin, the
            // normal is zero and the parallel test below returns -1.
            double vx = 0, vy = 0, vz = 0;
            double p1x = 0, p1y = 0, p1z = 0, p2x = 0, p2y = 0, p2z = 0, p3x = 0, p3y = 0, p3z = 0;
            double dx, dy, dz, rx, ry, rz;

            // Get square points

            // Face orientated to Z axis
            if (sZ == 0)
            {
                // Three corners are enough to define the face's plane; the fourth is not needed
                // because PointInSquare checks the bounds directly.
                p1x = sqX;
                p1y = sqY;
                p1z = sqZ;

                p2x = sqX;
                p2y = sqY + sY;
                p2z = sqZ;

                p3x = sqX + sX;
                p3y = sqY + sY;
                p3z = sqZ;
            }

            // Face orientated to Y axis
            else if (sY == 0)
            {
                p1x = sqX;
                p1y = sqY;
                p1z = sqZ;

                p2x = sqX;
                p2y = sqY;
                p2z = sqZ + sZ;

                p3x = sqX + sX;
                p3y = sqY;
                p3z = sqZ + sZ;
            }

            // Face orientated to X axis
            else if (sX == 0)
            {
                p1x = sqX;
                p1y = sqY;
                p1z = sqZ;

                p2x = sqX;
                p2y = sqY;
                p2z = sqZ + sZ;

                p3x = sqX;
                p3y = sqY + sY;
                p3z = sqZ + sZ;
            }

            // shift to start point of ray
            dx = p3x - p1.X;
            dy = p3y - p1.Y;
            dz = p3z - p1.Z;
            // r = p2 - p1 is the ray direction; d below uses the vector from the ray start to
            // corner p3, which lies on the plane.
            rx = p2.X - p1.X;
            ry = p2.Y - p1.Y;
            rz = p2.Z - p1.Z;

            // find normal of square
            getNormal(ref vx, ref vy, ref vz, p1x, p1y, p1z, p2x, p2y, p2z, p3x, p3y, p3z);

            // find d, triangle intersection
            double d = (vx * dx) + (vy * dy) + (vz * dz);
            // Solving n·(start + t·r - p3) = 0 gives t = n·(p3 - start) / n·r = d / t2. The sign
            // of the normal cancels out, so its direction does not matter; t2 near zero means the
            // ray runs parallel to the face.
            double t2 = (vx * rx) + (vy * ry) + (vz * rz);


            // prevent devide by zero
            if (System.Math.Abs(t2) < 0.000001) return -1;

            // find where segment intersects plane
            double insectD = d / t2;

            // test if intersection point is in square
            if (insectD < 0 || !PointInSquare((p1.X + (insectD * rx)), (p1.Y + (insectD * ry)), (p1.Z + (insectD * rz)),
                sqX, sqY, sqZ, sX, sY, sZ)) return -1;

            // Hits behind the start are rejected, but t has no upper limit, so faces beyond p2
            // still count. Example: a square at z = 0 over x and y from 0 to 1, with start (0.5,
            // 0.5, -2) and p2 (0.5, 0.5, -1). The normal is (0, 0, 1), d = 2 and t2 = 1, so t = 2,
            // the hit (0.5, 0.5, 0) lies inside, and 2 is returned.
            return insectD;
        }

        /// <summary>
        /// Get normal to plane defined by points
        /// </summary>
        /// <param name="vx">normal x</param>
        /// <param name="vy">normal y</param>
        /// <param name="vz">normal z</param>
        /// <param name="tp1x">point 1 x</param>
        /// <param name="tp1y">point 1 y</param>
        /// <param name="tp1z">point 1 z</param>
        /// <param name="tp2x">point 2 x</param>
        /// <param name="tp2y">point 2 y</param>
        /// <param name="tp2z">point 2 z</param>
        /// <param name="tp3x">point 3 x</param>
        /// <param name="tp3y">point 3 y</param>
        /// <param name="tp3z">point 3 z</param>
        public void getNormal(ref double vx, ref double vy, ref double vz, double tp1x, double tp1y, double tp1z, double tp2x, double tp2y, double tp2z, double tp3x, double tp3y, double tp3z)
        {
            // Edges from point 1 to point 3 and from point 1 to point 2. Their cross product is
            // perpendicular to the plane through all three points, and has length zero if the
            // points are collinear or coincide.
            double tx1 = tp3x - tp1x;
            double ty1 = tp3y - tp1y;
            double tz1 = tp3z - tp1z;
            double tx2 = tp2x - tp1x;
            double ty2 = tp2y - tp1y;
            double tz2 = tp2z - tp1z;

            Cross3(tx1, ty1, tz1, tx2, ty2, tz2, ref vx, ref vy, ref vz);
        }

        /// <summary>
        /// Test if point is on square
        /// </summary>
        /// <param name="px">point</param>
        /// <param name="py">point</param>
        /// <param name="pz">point</param>
        public bool PointInSquare(double px, double py, double pz, double sqX, double sqY, double sqZ, double sX, double sY, double sZ)
        {
            // An axis whose size is zero or less is not tested at all. That is the axis the face
            // is flat on, so rounding in the hit point's coordinate along it cannot reject a hit.
            // The bounds on the other axes are inclusive, so hits on edges count.
            if ((px >= sqX && px <= sqX + sX) || sX <= 0)
                if ((py >= sqY && py <= sqY + sY) || sY <= 0)
                    if ((pz >= sqZ && pz <= sqZ + sZ) || sZ <= 0)
                        return true;
            return false;
        }

        /// <summary>
        /// 3d Cross Multiplication
        /// v means vector
        /// </summary>
        public void Cross3(double ux, double uy, double uz, double wx, double wy, double wz, ref double vx, ref double vy, ref double vz)
        {
            // Computes v = u × w; swapping the two inputs only flips the sign of v.
            vx = wz * uy - wy * uz;
            vy = wx * uz - wz * ux;
            vz = wy * ux - wx * uy;
        }

        /// <summary>
        /// 3d Dot Multiplication
        /// </summary>
        public static double Dot3(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Scalar product of the two vectors; it is zero when they are perpendicular.
            return x1 * x2 + y1 * y2 + z1 * z2;
        }
    }
}
