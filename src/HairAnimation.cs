/*
 * Hat-based detail animation that overrides y_offset to -1 and RELATIVE_DEPTH to -0.01.
 */
using UnityEngine;

public class HairAnimation : HatAnimation {
    
    protected override int y_offset {
        get { return -1;
    }
}

protected override float RELATIVE_DEPTH {
    get { return (-0.01f);
}

}
}
