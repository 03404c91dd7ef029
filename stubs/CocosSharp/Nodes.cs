// Stand-in for CocosSharp's node tree: nodes with children and z-order, the scene on a game view,
// layers, sprites from a sprite sheet, and move actions that end at their target at once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CocosSharp
{
    public class CCNode
    {
        private readonly List<CCNode> _children = new List<CCNode>();
        private CCGameView _gameView;

        public CCNode Parent { get; private set; }

        public int ZOrder { get; private set; }

        /// <summary>
        /// The children in drawing order: by z-order, then in the order they were added.
        /// </summary>
        public IEnumerable<CCNode> Children => _children.OrderBy(c => c.ZOrder);

        public List<CCEventListener> EventListeners { get; } = new List<CCEventListener>();

        public CCGameView GameView
        {
            get => _gameView ?? Parent?.GameView;
            protected set => _gameView = value;
        }

        public void AddChild(CCNode child, int zOrder = 0)
        {
            child.ZOrder = zOrder;
            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveChild(CCNode child, bool cleanup = true)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RemoveFromParent() => Parent?.RemoveChild(this);

        public void RemoveAllChildren()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        public void AddEventListener(CCEventListener listener) => EventListeners.Add(listener);
    }

    public class CCScene : CCNode
    {
        public CCScene(CCGameView gameView)
        {
            GameView = gameView;
        }
    }

    public class CCLayerColor : CCNode
    {
        /// <summary>
        /// Ignores the colour, which CocosSharp fills the layer with.
        /// </summary>
        public CCLayerColor(CCColor4B? color = null)
        {
        }
    }

    public class CCSpriteFrame
    {
        public CCSpriteFrame(string textureFilename)
        {
            TextureFilename = textureFilename;
        }

        public string TextureFilename { get; }
    }

    /// <summary>
    /// Reads the frame names of a plist under the content root; each frame's name is its texture
    /// file name.
    /// </summary>
    public class CCSpriteSheet
    {
        public CCSpriteSheet(string fileName)
        {
            var path = Path.Combine(System.AppContext.BaseDirectory, CCContentManager.SharedContentManager.RootDirectory, fileName);
            var frames = XDocument.Load(path).Root.Element("dict").Elements("key")
                .First(k => k.Value == "frames").ElementsAfterSelf("dict").First();
            Frames = frames.Elements("key").Select(k => new CCSpriteFrame(k.Value)).ToList();
        }

        public List<CCSpriteFrame> Frames { get; }
    }

    public class CCSprite : CCNode
    {
        public CCSprite(CCSpriteFrame frame)
        {
            SpriteFrame = frame;
        }

        public CCSpriteFrame SpriteFrame { get; }

        public CCPoint Position { get; set; }

        public float PositionX => Position.X;

        public float PositionY => Position.Y;

        public CCPoint AnchorPoint { get; set; }

        public float Rotation { get; set; }

        public void StopAllActions() { }

        /// <summary>
        /// Returns a finished task, where CocosSharp's completes when the action ends.
        /// </summary>
        public Task RunActionAsync(CCFiniteTimeAction action)
        {
            action.Apply(this);
            return Task.CompletedTask;
        }
    }

    public abstract class CCFiniteTimeAction
    {
        internal abstract void Apply(CCSprite target);
    }

    public class CCMoveTo : CCFiniteTimeAction
    {
        private readonly CCPoint _position;

        /// <summary>
        /// Ignores duration: CocosSharp moves over that time, but this jumps to the target.
        /// </summary>
        public CCMoveTo(float duration, CCPoint position)
        {
            _position = position;
        }

        internal override void Apply(CCSprite target) => target.Position = _position;
    }
}
