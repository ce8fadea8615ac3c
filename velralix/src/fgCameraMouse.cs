/*
 * A free-fly camera driven by keyboard and mouse writes its look-at matrix into fgDraw.Get.View
 * every Update. Mouse offset from screen centre becomes yaw and pitch, arrow keys a local move,
 * and both go through the same rotation. The cursor is warped back to centre on each active frame
 * so the next offset is measured from there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace velralix
{
// Camera libre pour la souris
public class fgCameraMouse : fgLib
{
	Vector3 cameraPosition;
	Vector3 cameraTarget;
	Vector3 cameraReference;
	float aspectRatio;
	float cameraYaw;
	float cameraPitch;
	MouseState mStateCashe;

	public fgCameraMouse( int uo ) : base( uo )
	{
		cameraPosition = new Vector3(12.0f, 8.0f, 13.0f);
		cameraReference = new Vector3(0.0f, 0.0f, 1.0f);
		cameraTarget = cameraReference + cameraPosition;
		cameraYaw = -2.5f;
		cameraPitch = 0.26f;
		aspectRatio = (float)fgGame.ScreenSize.Width / (float)fgGame.ScreenSize.Height;

		Mouse.SetPosition( fgGame.ScreenSize.Width / 2, fgGame.ScreenSize.Height / 2 );
		// Captured right after centring, this state is the fixed origin every later mouse position
		// is compared against.
		mStateCashe = Mouse.GetState();
	}

	public override void Update( GameTime gameTime )
	{
		KeyboardState kstate = Keyboard.GetState(); 
		MouseState mouseState = Mouse.GetState();

		Vector3 moveVector = Vector3.Zero;
		float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

		if (kstate.IsKeyDown(Keys.Up))
		{
			// 10 units per second scaled by frame time, about 0.167 units per frame at 60 fps; Up
			// is +Z and Left is +X in camera space.
			moveVector.Z += 10.0f * timeDelta;
		}

		if (kstate.IsKeyDown(Keys.Down))
		{
			moveVector.Z -= 10.0f * timeDelta;
		}

		if (kstate.IsKeyDown(Keys.Left))
		{
			moveVector.X += 10.0f * timeDelta;
		}

		if (kstate.IsKeyDown(Keys.Right))
		{
			moveVector.X -= 10.0f * timeDelta;
		}

		// The cursor is only re-centred while active, so an inactive frame turns nothing.
		float diffx = base.Game.IsActive ? (float)(mouseState.X - mStateCashe.X) : 0;
		float diffy = base.Game.IsActive ? (float)(mouseState.Y - mStateCashe.Y) : 0;
		// A 30-pixel offset at 1/60 s turns 30 * 0.2 / 60 = 0.1 radians. Pitch stays just short of
		// ±90° so the view never lines up with Vector3.Up, where CreateLookAt would degenerate.
		cameraPitch += diffy * 0.2f * timeDelta;
		cameraYaw -= diffx * 0.2f * timeDelta;
		cameraPitch = MathHelper.Clamp(cameraPitch, MathHelper.ToRadians(-89.9f), MathHelper.ToRadians(89.9f));

		if (base.Game.IsActive)
		{
			Mouse.SetPosition(fgGame.ScreenSize.Width / 2, fgGame.ScreenSize.Height / 2);
		}

		// The move uses the same rotation as the view, so forward follows where the camera looks,
		// including up and down.
		Matrix rotationMatrix = Matrix.CreateRotationX(cameraPitch) * Matrix.CreateRotationY(cameraYaw);
		Vector3 transformedReference = Vector3.Transform(cameraReference, rotationMatrix);
		Vector3 transformedMove = Vector3.Transform(moveVector, rotationMatrix);
		cameraPosition += transformedMove;
		cameraTarget = transformedReference + cameraPosition;
		fgDraw.Get.View = Matrix.CreateLookAt(cameraPosition, cameraTarget, Vector3.Up);
	}
}

}
