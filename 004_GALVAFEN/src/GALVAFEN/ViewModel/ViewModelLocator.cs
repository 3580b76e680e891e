/*
 * Points CommonServiceLocator at SimpleIoc's default container and registers MainViewModel; the
 * Main property resolves it from there.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GALVAFEN.CoreFiles;
namespace GALVAFEN.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            //服务相关
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // SimpleIoc returns the same default instance on every call.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
