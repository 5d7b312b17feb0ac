/*
 * An x-z point; ToVector3 copies x and z into a vector, leaving its y untouched.
 */
using UnityEngine;


public struct Pos2D
{
    public float x;// lua中的x
    public float z;// xml中的y

    public Pos2D(float posX, float posZ)
    {
        this.x = posX;
        this.z = posZ;
    }

    public static void ToVector3(Pos2D pos, ref Vector3 v)
    {
        v.x = pos.x;
        v.z = pos.z;
    }
}
