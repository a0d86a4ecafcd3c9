/*
 * Hair animation whose y_offset override returns -1, the same value HairAnimation returns.
 */
using UnityEngine;

public class ChinAnimation : HairAnimation {
    protected override int y_offset {
        get { return -1;
    }
}
}
