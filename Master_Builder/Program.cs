/*
 * Starts the application. Main builds a Program, whose constructor creates the window form and
 * runs its setup steps in a fixed order: the device is created before tracking begins and before
 * textures, menus and meshes load. The form is then handed to the message loop.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Master_Builder
{
    class Program
    {
	/// <summary>
	/// Windows Forms requires a single-threaded apartment on the main thread.
	/// </summary>
	[STAThread]
	static void Main()
        {
            new Program();
        }

	private static WinForm winForm = null;
	public Thread displayThread = null;

	public static bool continueThread = true;

	public Program()
        {
            winForm = new WinForm();

            winForm.LoadHeightData();
       
            winForm.InitializeDevice();

            winForm.InitializeCamera();
            winForm.initializeFingersTracking();
            winForm.InitializeHeadTracking();
            winForm.BeginTracking();

            winForm.LoadTexturesAndMaterials();
	    winForm.loadMenuAndBoxes();
	    winForm.LoadMeshes();

            //Display data in vertex grid.
            winForm.VertexDeclaration();

            //Display data with indices
            winForm.IndicesDeclaration();

            //loop
            Application.Run(winForm);
        }
    }
}
