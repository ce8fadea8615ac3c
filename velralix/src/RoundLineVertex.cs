/*
 * Describes one vertex for round-line drawing: a position, two 2D attributes and a float index,
 * eight floats or 32 bytes in all, with a matching XNA vertex declaration.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
internal struct RoundLineVertex
{
    public Vector3 pos;
    public Vector2 rhoTheta;
    public Vector2 scaleTrans;
	public float index;

    public RoundLineVertex(Vector3 pos, Vector2 norm, Vector2 tex, float index)
    {
        this.pos = pos;
        this.rhoTheta = norm;
        this.scaleTrans = tex;
		this.index = index;
    }

    public static int SizeInBytes = (3 + 2 + 2 + 1) * sizeof(float);
    /// <summary>
    /// Offsets 0, 12, 20 and 28 bytes follow the field order; rhoTheta is declared as a normal, and
    /// scaleTrans and index as texture coordinates 0 and 1.
    /// </summary>
    public static VertexElement[] VertexElements = new VertexElement[]
     {
       new VertexElement(0,VertexElementFormat.Vector3,
           VertexElementUsage.Position,0),
       new VertexElement(3*sizeof(float),VertexElementFormat.Vector2,
           VertexElementUsage.Normal,0),
       new VertexElement(5*sizeof(float),VertexElementFormat.Vector2,
           VertexElementUsage.TextureCoordinate,0),
       new VertexElement(7*sizeof(float),VertexElementFormat.Single,
           VertexElementUsage.TextureCoordinate,1),
     };
}

}
