using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace velralix
{
    /// <summary>
    /// Batches coloured points into line or triangle lists, in the 1280x720 virtual coordinates of
    /// the current viewport, and draws them on End or whenever the buffer fills.
    /// </summary>
    public class PrimitiveBatch
    {
        // a multiple of 2 and 3, so a full buffer always ends on a whole primitive
        const int BUFFER_SIZE = 600;

        VertexPositionColor[] _vertices = new VertexPositionColor[BUFFER_SIZE];
        int _count;
        PrimitiveType _type;
        GraphicsDevice _device;
        BasicEffect _effect;

        public PrimitiveBatch(GraphicsDevice device)
        {
            _device = device;
            _effect = new BasicEffect(device);
            _effect.VertexColorEnabled = true;
        }

        public void Begin(PrimitiveType type)
        {
            Begin(type, Matrix.Identity);
        }

        public void Begin(PrimitiveType type, Matrix transform)
        {
            _type = type;
            _count = 0;
            _effect.World = transform;
            _effect.View = Matrix.Identity;
            _effect.Projection = Matrix.CreateOrthographicOffCenter(0, fgGame.ScreenWidth, fgGame.ScreenHeight, 0, 0, 1);
        }

        public void AddVertex(Vector2 position, Color color)
        {
            if (_count == BUFFER_SIZE)
                _Flush();
            _vertices[_count++] = new VertexPositionColor(new Vector3(position, 0), color);
        }

        public void End()
        {
            _Flush();
        }

        void _Flush()
        {
            int nb = _type == PrimitiveType.LineList ? _count / 2 : _count / 3;
            if (nb > 0)
            {
                _device.BlendState = BlendState.AlphaBlend;
                _device.DepthStencilState = DepthStencilState.None;
                _device.RasterizerState = RasterizerState.CullNone;
                _effect.CurrentTechnique.Passes[0].Apply();
                _device.DrawUserPrimitives(_type, _vertices, 0, nb);
            }
            _count = 0;
        }
    }
}
