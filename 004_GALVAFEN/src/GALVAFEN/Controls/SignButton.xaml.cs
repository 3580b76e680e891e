/*
 * Button that, once loaded, draws a badge over itself through an adorner. SignButton exposes the
 * dependency properties SignCount and Mark, and it adds a SignAdorner to its adorner layer on the
 * first Loaded. The adorner hosts one SignChrome as its only visual child and sets the chrome's
 * DataContext to the button, so bindings in the chrome's style resolve against the button. Both
 * SignButton and SignChrome take their look from default styles keyed by their own type, and the
 * chrome pins itself to the top-right of the area the adorner gives it.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;

namespace GALVAFEN.Controls
{
    public class SignAdorner : Adorner
    {
        UIElement _adornedElement;
        SignChrome _additionElement;

        public SignAdorner(UIElement adornedElement) : base(adornedElement)
        {
            this._adornedElement = adornedElement;
            this._additionElement = new SignChrome();
            // Pointing DataContext at the adorned button lets the chrome's style bind to the
            // button's properties without naming a source.
            this._additionElement.DataContext = adornedElement;
            this.AddVisualChild(_additionElement);
        }

        /// <summary>
        /// Must agree with GetVisualChild: the adorner has exactly one child, so any index returns
        /// the chrome.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _additionElement;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Gives the chrome the whole size the adorner receives and leaves the chrome's own
            // alignment to decide where it sits inside that size.
            this._additionElement.Arrange(new Rect(finalSize));
            return base.ArrangeOverride(finalSize);
        }
    }

    public class SignButton : Button
    {
        public static readonly DependencyProperty SignCountProperty =
            DependencyProperty.Register("SignCount", typeof(bool), typeof(SignButton), new PropertyMetadata(true, (d, e) => { }));
        /// <summary>
        /// No metadata is given, so Mark defaults to 0.
        /// </summary>
        public static readonly DependencyProperty MarkProperty =
            DependencyProperty.Register("Mark", typeof(int), typeof(SignButton));

        static SignButton()
        {
            // 注册默认样式，加载样式资源  
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SignButton),
                new FrameworkPropertyMetadata(typeof(SignButton)));
        }

        /// <summary>  
        /// 构造函数  
        /// </summary>  
        public SignButton()
        {
            this.Loaded += SignButton_Loaded;
        }

        /// <summary>  
        /// 加载时的动作  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void SignButton_Loaded(object sender, RoutedEventArgs e)
        {
            // 显示装饰层  
            // A reload keeps the badge that the first load added.
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer.GetAdorners(this) == null)
            {
                adornerLayer.Add(new SignAdorner(this));
            }
        }

        /// <summary>  
        /// 标的是否计数  
        /// </summary>  
        public bool SignCount
        {
            get
            {
                return (bool)GetValue(SignCountProperty);
            }
            set
            {
                SetValue(SignCountProperty, value);
            }
        }

        public int Mark
        {
            get
            {
                return (int)GetValue(MarkProperty);
            }
            set
            {
                SetValue(MarkProperty, value);
            }
        }
    }

    /// <summary>  
    /// 相当于 Chrome 功能的类，通过扩展 Control 从而支持样式  
    /// </summary>  
    public class SignChrome : Control
    {
        // 显式静态构造函数通知 C# 编译器  
        // 不要将类型标记为 beforefieldinit  
        static SignChrome()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SignChrome),
                new FrameworkPropertyMetadata(typeof(SignChrome)));
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // These alignments are reapplied on every arrange pass, which overrides any alignment
            // set by style or markup.
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Top;
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
