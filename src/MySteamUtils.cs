using Steamworks;
using UnityEngine;

internal static class MySteamUtils
{
    public static CSteamID PlayerSteamId => PlatformManager.Initialized ? SteamUser.GetSteamID() : CSteamID.Nil;

    //documented : https://steamworks.github.io/faq/#avatars
    
    public static Texture2D GetSteamImageAsTexture2D(int iImage)
    {
        Texture2D ret = null;
        // Steam returns the avatar as RGBA bytes, 4 per pixel, e.g. 64x64 gives 16384 bytes.
        if (SteamUtils.GetImageSize(iImage, out uint width, out uint height))
        {
            // Create the final destination byte array. The "4" is because we are using RGBA.
            byte[] image = new byte[width * height * 4];
            // Learn the image's pixel data and place it into our byte array.
            if (SteamUtils.GetImageRGBA(iImage, image, (int)(width * height * 4)))
            {
                // The texture is linear with no mipmaps. Raw data loads in row order as Steam
                // gives it, so the image may appear vertically flipped.
                ret = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                ret.LoadRawTextureData(image);
                ret.Apply();
            }
        }
        // Null if the size or the pixels could not be read.
        return ret;
    }
}
