/*
 * Starts and stops the desktop application. The constructor wires the startup, exit and
 * unhandled-exception handlers. App_Startup then keeps to a single running instance, configures
 * logging and firewall rules, initializes the shared TheApp state, shows the main window and
 * launches ad and repair work in the background. Exceptions are logged and shown in a dialog, and
 * a terminating one shuts the app down through the dispatcher. App_Exit releases the instance
 * mutex, starts a companion executable if it is present and then kills its own process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using log4net;
using DravoRix;

namespace GALVAFEN
{
    using GALVAFEN.Common;
    using GALVAFEN.CoreFiles;
    using GALVAFEN.DataRecords;
    using GALVAFEN.RemoteDisplay;
    using GALVAFEN.Utils;
    using ValrevioWpfCommon;

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        //定义UI线程未处理异常处理方法和非UI未处理异常处理方法，也可以使用try-catch来解决一部分
        private void App_UnHandled(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            LogHelper.WriteLog("UnHandled ShutDown!",ex);
            CommonFun.ShowExceptionDlg(ex);

            LogHelper.Loginfo.Info( ex.StackTrace );

            // The AppDomain event can fire on any thread, so Shutdown is marshalled onto the UI
            // thread; a non-terminating exception is only logged and shown.
            if (e.IsTerminating)
            {
                Dispatcher.Invoke(() => Shutdown());
            }
        }

        private void App_DispatcherUnHandled(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            LogHelper.WriteLog("App_DispatcherUnHandled", ex);
            CommonFun.ShowExceptionDlg(ex);
            // Marking the exception handled keeps the dispatcher running, so a UI-thread exception
            // does not close the application.
            e.Handled = true;
        }

        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
            this.Exit += new ExitEventHandler(App_Exit);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App_UnHandled);
        }

        /// <summary>
        /// Held from startup until App_Exit so that a second launch can detect this instance; it
        /// stays null only if startup never reached the mutex.
        /// </summary>
        private Mutex APPmutex = null;
        
        private void App_Startup( object sender , StartupEventArgs e )
        {
            AdbHelper.CloseAdb();
            int totalsteps = 4;

            //判断是否重复启动
            bool ret;
            // ret reports whether this call created the mutex. If the mutex already existed, the
            // 10 ms WaitOne is one last chance to take it; if that fails, the new process brings
            // the existing window forward and kills itself.
            APPmutex = new Mutex(true, "ObtaVex{65F1E9FC-01A7-4C46-AA77-C06FE6CA5E0F}", out ret);
            if (!ret && !APPmutex.WaitOne(10, false))
            {
                NativeInterfaces.ShowWnd("NOLO HOME");
                Process.GetCurrentProcess().Kill();
            }

            DataStatistics.Instance.SavePcInfo();
            
            // 初始化Log4net
            log4net.Config.XmlConfigurator.Configure(new FileInfo(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + System.Configuration.ConfigurationManager.AppSettings["log4net"]));

            LogHelper.Loginfo.Info(string.Format("App_Startup 1/{0} 判断是否重复启动", totalsteps));
            LogHelper.Loginfo.Info(string.Format(" 程序版本 :{0}", Assembly.GetExecutingAssembly().GetName().Version));
            try
            {
                //日志打印
                LogHelper.Loginfo.Info(string.Format("App_Startup 2/{0} 设置防火墙", totalsteps));
                
                // 放行防火墙
                FireWallHelper.NetFwAddApps(CommonHelper.ExeName, AppDomain.CurrentDomain.BaseDirectory + "BeldeRix.exe");
                FireWallHelper.NetFwAddApps("VR Server", ValrevioWpfCommon.CommonFun.GetSteamPath() + "steamapps\\common\\steamvr\\bin\\win64\\vrserver.exe");

                // 添加入站端口规则
                FireWallHelper.NetFwAddPorts(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                        NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN, new int[] { 6124, 9944, 13789, 14058} );
                FireWallHelper.NetFwAddPorts(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                      NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN, new int[] { 15420, 22791 } );

                // 添加出站端口规则
                FireWallHelper.NetFwAddPorts(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                        NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT, new int[] { 9944, 8761, 13789 } );
                FireWallHelper.NetFwAddPorts(NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                        NetFwTypeLib.NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT, new int[] { 15419, 10060 } );
            }
            catch (Exception ex)
            {
                // A firewall setup failure is logged twice but does not stop startup; every step
                // after the try block still runs.
                LogHelper.Loginfo.Info(string.Format("App_Startup 3/{0} 设置防火墙失败：{1}", totalsteps, ex.ToString()));
                LogHelper.WriteLog(string.Format("App_Startup 3/{0} 设置防火墙失败", totalsteps), ex);
            }

            // TheApp is initialized and the network performance items are loaded before the main
            // window is created, and a new window is only built if none exists yet.
            TheApp.InitTheApp();

            CommonHelper.LoadNetPerformanceItems();

            if (TheApp.TheMainWindow == null)
            {
                TheApp.TheMainWindow = new MainWindow();
            }
            TheApp.TheMainWindow.Show();

            //启动广告
            Task.Run(() => {
                // ShowAd runs on a pool thread, and a null result means no ad. Otherwise the
                // adorner is added on the UI thread, and only while the main window is visible.
                var v = CommonHelper.ShowAd();
                if (v != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        if (TheApp.TheMainWindow.Visibility== System.Windows.Visibility.Visible)
                        {
                            View.AdAdornerHelper.ShowHideAdorner(true, v.jumpurl, v.id);
                        }
                    }) ;
                }
            });

            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Any exception from the repair is swallowed, so a failure on this pool thread
                    // never reaches App_UnHandled.
                    SteamVrBindinRepair.StartRepair();
                }
                catch (Exception)
                {
                }
            });


            // Runs on the UI thread while the ad and repair tasks may still be running.
            ALVRListener.LoadAssemblies();
             
            LogHelper.Loginfo.Info( string.Format( "App_Startup 4/{0} 结束" , totalsteps ));
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            int totalSteps = 10;
            //退出程序
            LogHelper.Loginfo.Info(string.Format("关闭程序 9 /{0}", totalSteps));
            if (APPmutex != null)
            {
                // Releasing the mutex lets the next launch acquire it without waiting.
                APPmutex.ReleaseMutex();
            }
            const string cmd = "MimeVo.exe";
            string appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, cmd);
            if (File.Exists(appPath))
            {
                // Process.Start does not wait for the companion executable, so it keeps running
                // after this process ends.
                Process.Start(appPath);
            }
            LogHelper.Loginfo.Info(string.Format("关闭程序 10 /{0}", totalSteps));
            // Killing the process ends it at once, so background threads that are still running
            // cannot keep it alive.
            Process.GetCurrentProcess().Kill();
        }
    }
}
