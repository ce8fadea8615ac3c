/*
 * A round line whose two endpoints coincide; setting Pos moves both together.
 */
using Microsoft.Xna.Framework;

namespace velralix
{
public class Disc : RoundLine
{
	public Disc(Vector2 p) : base(p, p)
	{
		
	}
	
	public Disc(float x, float y) : base(x, y, x, y)
	{
	}
	
	public Vector2 Pos
	{
		get { return P0; }
		set { P0 = value; P1 = value; }
	}
}

}
