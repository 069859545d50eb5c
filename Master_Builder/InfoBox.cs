/*
 * Draws a fixed 200-by-200 information panel near the lower left of the window and tests whether a
 * mouse point falls inside it. The panel shows a title and the head- and finger-tracking status
 * over a texture. The constructor fixes the panel's pixel corner from the form size and creates
 * both fonts once. drawInfoBox reuses those fonts with a sprite that it creates and disposes on
 * every call.
 */
using System;
using System.Drawing;
 
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
 

namespace Master_Builder
{
    public class InfoBox 
    {
	//x = 10%W
	//y = 85%H

	const float POS_BOX_U = 0.1f;
	const float POS_BOX_V = 0.85f;

	const float SIZE_BOX_U = 200;
	const float SIZE_BOX_V = 200;

	const int SIZE_TEXT_U = 140;
	const int SIZE_TEXT_V = 140;

	const int SIZE_LITTLE_TEXT_U = 140;
	const int SIZE_LITTLE_TEXT_V = 70;

	private float u;
	private float v;

	private Texture texInfoBox = null;
	private Microsoft.DirectX.Direct3D.Font font = null;
	private Microsoft.DirectX.Direct3D.Font littleFont = null;


	public InfoBox(TextureDataBase texDB, WinForm wf,Device device)
        {
	    // The top-left corner in pixels is 10% of the form width and 85% of its height, each
	    // shifted 100 back; an 800×600 form gives u = -20, v = 410.
	    u = wf.Width * POS_BOX_U - 100;
	    v = wf.Height * POS_BOX_V - 100;

            texInfoBox = texDB.dicTextures[TextureDataBase.TEX_DESIGN_BOX];

	    font = new Microsoft.DirectX.Direct3D.Font(
		device,
                25,
	        0,
	        FontWeight.Bold,
                0,
                false,
                CharacterSet.Default,
                Precision.Default,
                FontQuality.AntiAliased,
                PitchAndFamily.DefaultPitch,
                "Arial");

	    littleFont = new Microsoft.DirectX.Direct3D.Font(
		device,
                16,
	        0,
	        FontWeight.Regular,
                0,
                false,
                CharacterSet.Default,
                Precision.Default,
                FontQuality.AntiAliased,
                PitchAndFamily.DefaultPitch,
                "Arial");

	}

	public void drawInfoBox(Device device, bool headTrackingActivated)
	{
	    Sprite sprite = new Sprite(device);
            sprite.Begin(SpriteFlags.AlphaBlend);

            // position
	    sprite.Draw(
		texInfoBox, 
		new Rectangle(0,0,(int)SIZE_BOX_U,(int)SIZE_BOX_V),
		new Vector3(0, 0, 0),
                new Vector3(u, v, 0),
		Color.White.ToArgb());

	    string textToWrite = "MASTER\nBUILDER\n";
	    // Both text rectangles are centred horizontally in the box, with left edge u + 100 - 70 =
	    // u + 30. The title is also centred vertically, while the status text below starts at the
	    // box's mid-height.
	    font.DrawText(
		sprite, 
		textToWrite, 
		new Rectangle(
		    (int)(u+SIZE_BOX_U/2-SIZE_TEXT_U/2), 
		    (int)(v+SIZE_BOX_V/2-SIZE_TEXT_V/2), 
		    SIZE_TEXT_U, 
		    SIZE_TEXT_V), 
		DrawTextFormat.Center,
		Color.Black);


	    textToWrite = "Version 1.0";

	    if(headTrackingActivated) textToWrite += "\nHead-tracking : ON";
	    else textToWrite += "\nHead-tracking : OFF";


	    textToWrite += "\nFinger-tracking : ON";
	    littleFont.DrawText(
		sprite, 
		textToWrite,
		new Rectangle(
		    (int)(u+SIZE_BOX_U/2-SIZE_TEXT_U/2), 
		    (int)(v+SIZE_BOX_V/2), 
		    SIZE_LITTLE_TEXT_U, 
		    SIZE_LITTLE_TEXT_V), 
		DrawTextFormat.Center,
		Color.Black);

	    sprite.End();
	    sprite.Dispose();
	}

	public bool checkMouseOnInfoBox(int mouseU, int mouseV)
        {   
	    // Bounds are inclusive on both edges and match the 200-pixel square drawn at (u, v).
	    if(mouseU < u || mouseU > u + SIZE_BOX_U) return false;

	    if(mouseV < v || mouseV > v + SIZE_BOX_V) return false;

	    return true;
	}
    }
}
