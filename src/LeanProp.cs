/*
 * Names the properties a tween can animate: positions, single axes, scale and color.
 */
using Unity.Collections;
public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}
