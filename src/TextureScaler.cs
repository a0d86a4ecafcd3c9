using UnityEngine;

public class TextureScaler
{
    /// <summary>
    /// Returns a scaled copy of given texture. 
    /// </summary>
    /// <param name="src">Source texure to scale</param>
    /// <param name="width">Destination texture width</param>
    /// <param name="height">Destination texture height</param>
    /// <param name="mode">Filtering mode</param>
    public static Texture2D scaled( Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear ) {
        Rect texR = new Rect(0,0,width,height);
        _gpu_scale( src, width, height, mode );
     
        //Get rendered data back to a new texture
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
        // Reinitialize before ReadPixels sizes the texture to width x height. Apply is not called
        // on result, so its pixels stay CPU side.
        result.Reinitialize(width, height);
        result.ReadPixels(texR, 0, 0, true);
        RenderTexture rtt = RenderTexture.active;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rtt);
        return result;
    }
     
    /// <summary>
    /// Scales the texture data of the given texture.
    /// </summary>
    /// <param name="tex">Texure to scale</param>
    /// <param name="width">New width</param>
    /// <param name="height">New height</param>
    /// <param name="mode">Filtering mode</param>
    public static void scale( Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear) {
        Rect texR = new Rect(0,0,width,height);
        _gpu_scale( tex, width, height, mode );
     
        // Update new texture
        tex.Reinitialize(width, height);
        tex.ReadPixels(texR, 0, 0, true);
        RenderTexture rtt = RenderTexture.active;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rtt);
        // Apply with mipmaps uploads the rescaled pixels to the GPU.
        tex.Apply(true);
    }
     
    // Internal unility that renders the source texture into the RTT - the scaling method itself.
    static void _gpu_scale( Texture2D src, int width, int height, FilterMode fmode ) {
        //We need the source texture in VRAM because we render with it
        src.filterMode = fmode;
        // The source must be uploaded before it can be drawn into the render texture.
        src.Apply(true);
     
        //Using RTT for best quality and performance
        RenderTexture rtt = RenderTexture.GetTemporary(width, height, 32);
     
        //Set the RTT in order to render to it
        Graphics.SetRenderTarget(rtt);
     
        //Setup 2D matrix in range 0..1, so nobody needs to care about sized
        GL.LoadPixelMatrix(0,1,1,0);
     
        //Then clear & draw the texture to fill the entire RTT.
        GL.Clear(true,true,new Color(0,0,0,0));
        // Drawing the unit rect under the 0..1 pixel matrix stretches the source to fill the whole
        // target.
        Graphics.DrawTexture(new Rect(0,0,1,1),src);
    }
}
