/*
 * Plain data holder for one blendshape's name, index and animation values.
 */
using UnityEngine;

//blendshape information
public class blendshapeDb
{
    public string name;
    public int index;
    public bool flag;
    public float weight;
    public float degree;
    public float speed;
    public float diff;
}
