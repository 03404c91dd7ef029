// The stand-in device: does the Android host's part and no more. It creates the app's
// MainActivity and runs its lifecycle on a main loop, lays out and shows the page on top at a
// phone's size, creates the game view of a shown CocosSharpView, prints the screen and passes on
// typed input. The console program and the tests drive this same class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.OS;
using CocosSharp;
using Xamarin.Forms;

namespace StandIn
{
    public class StandInDevice
    {
        private readonly MainLoop _loop = new MainLoop();
        private readonly Dictionary<CocosSharpView, CCGameView> _gameViews = new Dictionary<CocosSharpView, CCGameView>();
        private MillTogether.Droid.MainActivity _activity;
        private Page _shownPage;
        private double _width = 360, _height = 640;

        /// <summary>
        /// Android creates, starts and resumes the launcher activity; then the screen is printed.
        /// </summary>
        public void Start()
        {
            SynchronizationContext.SetSynchronizationContext(_loop);
            _activity = new MillTogether.Droid.MainActivity();
            // Android passes null on a fresh launch, so the app never sees null here.
            _activity.PerformCreate(new Bundle());
            _activity.PerformStart();
            _activity.PerformResume();
            SettleAndPrint();
        }

        public void Run(TextReader input)
        {
            Start();
            string line;
            while ((line = input.ReadLine()) != null && Input(line))
            {
            }
        }

        /// <summary>
        /// Handles one line of input and prints the screen; false once the line is quit.
        /// </summary>
        public bool Input(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            var numbers = words.Skip(1).Select(w => float.TryParse(w, out var n) ? n : float.NaN).ToArray();
            switch (words[0])
            {
                case "quit":
                    return false;
                case "tap" when numbers.Length == 1:
                    var buttons = Visible(_shownPage).OfType<Button>().ToList();
                    var number = (int)numbers[0];
                    if (number < 1 || number > buttons.Count)
                        Console.WriteLine("No button " + words[1]);
                    else if (buttons[number - 1].IsEnabled)
                        ((IButtonController)buttons[number - 1]).SendClicked();
                    break;
                case "touch" when numbers.Length == 2:
                    Touch(new CCPoint(numbers[0], numbers[1]), new CCPoint(numbers[0], numbers[1]));
                    break;
                case "swipe" when numbers.Length == 4:
                    Touch(new CCPoint(numbers[0], numbers[1]), new CCPoint(numbers[2], numbers[3]));
                    break;
                case "back":
                    // Back goes straight to the game view's keyboard listeners; on Android the
                    // activity and Forms navigation get it first.
                    foreach (var listener in Listeners<CCEventListenerKeyboard>())
                        listener.OnKeyReleased?.Invoke(new CCEventKeyboard(CCKeys.Back));
                    break;
                case "rotate":
                    (_width, _height) = (_height, _width);
                    break;
                case "pause":
                    _activity.PerformPause();
                    break;
                case "resume":
                    _activity.PerformResume();
                    break;
                default:
                    Console.WriteLine("Input: tap N | touch X Y | swipe X1 Y1 X2 Y2 | back | rotate | pause | resume | quit");
                    return true;
            }
            SettleAndPrint();
            return true;
        }

        private void Touch(CCPoint from, CCPoint to)
        {
            foreach (var listener in Listeners<CCEventListenerTouchAllAtOnce>())
            {
                // A swipe is only a began at its start and an ended at its end; Android also sends
                // moves between.
                listener.OnTouchesBegan?.Invoke(new List<CCTouch> { new CCTouch(from) }, new CCEvent());
                listener.OnTouchesEnded?.Invoke(new List<CCTouch> { new CCTouch(to) }, new CCEvent());
            }
        }

        private List<T> Listeners<T>() where T : CCEventListener
        {
            var scene = GameView?.RunningScene;
            return scene == null ? new List<T>() : Nodes(scene).SelectMany(n => n.EventListeners).OfType<T>().ToList();
        }

        private CCGameView GameView =>
            _shownPage == null ? null : Visible(_shownPage).OfType<CocosSharpView>().Select(v => _gameViews.TryGetValue(v, out var g) ? g : null).FirstOrDefault();

        private static IEnumerable<CCNode> Nodes(CCNode node) => new[] { node }.Concat(node.Children.SelectMany(Nodes));

        private void SettleAndPrint()
        {
            do
            {
                _loop.Settle(() => Console.Write(Screen()));
            } while (Show());
            Console.Write(Screen());
        }

        /// <summary>
        /// Lays out the page on top, as a renderer would, and sends Disappearing and Appearing when
        /// it is another one than before; true when something new was shown.
        /// </summary>
        private bool Show()
        {
            var top = Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage;
            var changed = false;
            if (top != _shownPage)
            {
                _shownPage?.SendDisappearing();
                _shownPage = top;
                top.SendAppearing();
                changed = true;
            }
            Layout(top);
            foreach (var view in Visible(top).OfType<CocosSharpView>().Where(v => !_gameViews.ContainsKey(v)))
            {
                var gameView = new CCGameView();
                _gameViews[view] = gameView;
                view.ViewCreated?.Invoke(gameView, EventArgs.Empty);
                changed = true;
            }
            return changed;
        }

        private void Layout(Page page)
        {
            foreach (var element in new Element[] { page }.Concat(page.Descendants()).OfType<VisualElement>().Where(e => !e.IsPlatformEnabled))
            {
                element.IsPlatformEnabled = true;
                if (element is ScrollView scrollView)
                    scrollView.ScrollToRequested += (sender, e) => SynchronizationContext.Current.Post(_ => AnswerScroll(scrollView, e), null);
            }
            page.Layout(new Rectangle(0, 0, _width, _height));
        }

        private static void AnswerScroll(ScrollView scrollView, ScrollToRequestedEventArgs e)
        {
            IScrollViewController controller = scrollView;
            var position = e.Mode == ScrollToMode.Element
                ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                : new Point(e.ScrollX, e.ScrollY);
            controller.SetScrolledPosition(position.X, position.Y);
            controller.SendScrollFinished();
        }

        /// <summary>
        /// The elements a person sees, in reading order: visible, with their parents, and sized.
        /// </summary>
        private static IEnumerable<VisualElement> Visible(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Width <= 0 || visual.Height <= 0))
                yield break;
            if (element is VisualElement self)
                yield return self;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            var window = _activity.Window;
            var color = window.StatusBarColor;
            var keptOn = window.Flags.HasFlag(Android.Views.WindowManagerFlags.KeepScreenOn);
            screen.AppendLine($"==== {_shownPage?.GetType().Name} | status bar #{color.R:x2}{color.G:x2}{color.B:x2} | screen {(keptOn ? "kept on" : "may turn off")} ====");
            var number = 0;
            foreach (var element in Visible(_shownPage))
            {
                if (element is Label label && !string.IsNullOrEmpty(label.Text))
                    screen.AppendLine(label.Text);
                else if (element is Button button)
                    screen.AppendLine($"[{++number}] {(string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text)}");
                else if (element is CocosSharpView view && _gameViews.TryGetValue(view, out var gameView) && gameView.RunningScene != null)
                    foreach (var sprite in Nodes(gameView.RunningScene).OfType<CCSprite>())
                        screen.AppendLine($"  {sprite.SpriteFrame?.TextureFilename} {sprite.Position}");
            }
            return screen.ToString();
        }
    }
}
