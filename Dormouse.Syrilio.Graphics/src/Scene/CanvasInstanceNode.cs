/*
 * Scene node that draws its own instance of a Canvas, created in the constructor. Before each draw
 * it sets the CanvasEffect's World matrix to the node's world transform, then it draws its
 * children.
 */
using Dormouse.Syrilio.Bubblegum;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dormouse.Syrilio.Graphics.Scene
{
    public class CanvasInstanceNode : SceneNode
    {
        private CanvasEffect mCanvasEffect;
        private Canvas mCanvas;
        private CanvasInstance mCanvasInstance;

        public CanvasEffect CanvasEffect
        {
            get { return mCanvasEffect; }
            set { mCanvasEffect = value; }
        }

        public Canvas Canvas
        {
            get { return mCanvas; }
        }
        public CanvasInstance CanvasInstance
        {
            get { return mCanvasInstance; }
        }

        public CanvasInstanceNode(Canvas canvas, SceneNode parent = null)
            : base(parent)
        {
            mCanvas = canvas;
            mCanvasInstance = new CanvasInstance(canvas);
        }

        public override void Draw(GraphicsDevice graphicsDevice)
        {
            // Without an effect the node draws nothing itself, but its children are still drawn.
            if (mCanvasEffect != null)
            {
                mCanvasEffect.World = WorldTransform;
                mCanvasInstance.Draw(mCanvasEffect);
            }

            base.Draw(graphicsDevice);
        }
    }
}
