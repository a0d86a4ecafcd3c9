/*
 * Picks a text material by font size and colour from eight materials assigned in the inspector.
 * The size is not measured. A font equal to font_16 selects the 16 px set and any other font
 * selects the 8 px set. The materials are read from the instance at Game.I.fontHelper.
 */
using UnityEngine;


public class FontMaterialHelper : MonoBehaviour
{

    public Material whiteMaterial_8px;
    public Material blackMaterial_8px;
    public Material brownMaterial_8px;
    public Material redMaterial_8px;

    public Material whiteMaterial_16px;
    public Material blackMaterial_16px;
    public Material brownMaterial_16px;
    public Material redMaterial_16px;

    public Font font_16;

    public Material GetMaterial(Font textFont , TextColor col , float characterSize)
    {
        // For example, font_16 with RED gives redMaterial_16px, while any other font with RED
        // gives redMaterial_8px.
        int characterSizeInt = (textFont == font_16)? 16 : 8;

        // Returned as null when the colour has no case in the switch.
        Material mat = null;

        if (characterSizeInt == 8)
        {
            switch (col)
            {
                case TextColor.WHITE: mat = Game.I.fontHelper.whiteMaterial_8px; break;
                case TextColor.BLACK: mat = Game.I.fontHelper.blackMaterial_8px; break;
                case TextColor.BROWN: mat = Game.I.fontHelper.brownMaterial_8px; break;
                case TextColor.RED: mat = Game.I.fontHelper.redMaterial_8px; break;
            }
        }
        else if (characterSizeInt == 16)
        {
            switch (col)
            {
                case TextColor.WHITE: mat = Game.I.fontHelper.whiteMaterial_16px; break;
                case TextColor.BLACK: mat = Game.I.fontHelper.blackMaterial_16px; break;
                case TextColor.BROWN: mat = Game.I.fontHelper.brownMaterial_16px; break;
                case TextColor.RED: mat = Game.I.fontHelper.redMaterial_16px; break;
            }
        }

        return mat;
    }
}
