/*
 * Spinner whose text box edits a numeric Value while its up and down buttons step that Value by
 * 0.001 and write it into one axis of a tracking-center vector. The vector is static, so every
 * spinner instance writes into the same x, y and z values, and each new instance resets them to 0,
 * 0.081 and 0.091 when it is constructed. After every click the whole vector, not just the changed
 * axis, goes to ValrevioDevice.SetHmdTrackingCenter.
 */
using OBTAVEX;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;

namespace GALVAFEN.ControlElement
{
    /// <summary>
    /// NumericSpinner.xaml 的交互逻辑
    /// </summary>
    public partial class NumericSpinner : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value",
                                    typeof(double),
                                    typeof(NumericSpinner),
                                    new PropertyMetadata(0.001));

        //Value依赖属性往往会作为NumericSpinner的使用的一个接口，类似于NumericSpinner的姓名，可通过对Value绑定赋值等操作回传递和显示为各自程序所需要的数值格式
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        //CoordinateType：用于区分是进行x轴、y轴还是z轴方向的偏移操作
        public int CoordinateType { get; set; }

        public NumericSpinner()
        {
            this.InitializeComponent();
            // Two-way binding that updates on every keystroke, so typed text changes Value at once
            // and the next button click steps from the typed value.
            tb_main.SetBinding(TextBox.TextProperty, new Binding("Value") { ElementName = "root_numeric_spinner", Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Vect = default(NVector3);
            Vect.x = 0;
            Vect.y = 0.081f;
            Vect.z = 0.091f;
        }

        private static NVector3 Vect;

        private void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            this.Value += 0.001;
            // Value is cast to float, and a CoordinateType other than 1, 2 or 3 changes no axis,
            // but the vector is still sent.
            switch (CoordinateType)
            {
                case 1:
                    Vect.x = (float)this.Value;
                    break;
                case 2:
                    Vect.y = (float)this.Value;
                    break;
                case 3:
                    Vect.z = (float)this.Value;
                    break;
            }
            ValrevioDevice.SetHmdTrackingCenter(ref Vect);
        }
        private void cmdDown_Click(object sender, RoutedEventArgs e)
        {
            this.Value -= 0.001;
            switch (CoordinateType)
            {
                case 1:
                    Vect.x = (float)this.Value;
                    break;
                case 2:
                    Vect.y = (float)this.Value;
                    break;
                case 3:
                    Vect.z = (float)this.Value;
                    break;
            }
            ValrevioDevice.SetHmdTrackingCenter(ref Vect);
        }
    }
}
