// A unit of the device tree, as the device page names it.
global using Device = CommonLib.BaseUnit;
using System;
using System.Windows;
using System.Windows.Threading;
using ConfigurationManager.Interface;
using ConfigurationManager.Services;
using ConfigurationManager.ViewModel;
using Unity;

namespace ConfigurationManager
{
    /// <summary>
    /// The configuration tool: its services in a Unity container, and the tool-wide options. It
    /// holds no WPF type, so the view models' logic also runs where WPF does not.
    /// </summary>
    public class App
    {
        private static IUnityContainer m_Container;
        private static bool m_bUseDeviceName = false;

        public static IUnityContainer GetContainer()
        {
            return m_Container;
        }

        /// <summary>
        /// Recorders and cameras are shown under their device's name (the server's option).
        /// </summary>
        public static bool GetUseDeviceName()
        {
            return m_bUseDeviceName;
        }

        public static void SetUseDeviceName(bool bUse)
        {
            m_bUseDeviceName = bUse;
        }

        /// <summary>
        /// Registers the services over the server; its replies are handed to the pages on the
        /// dispatcher's thread.
        /// </summary>
        public static IUnityContainer CreateContainer(ConfigServer.ConfigServer server, Dispatcher dispatcher)
        {
            m_Container = new UnityContainer();
            MessengerService messenger = new MessengerService();
            m_Container.RegisterInstance<IMessengerService>(messenger);
            m_Container.RegisterInstance<IConfigurationMan>(new ConfigurationMan(server, messenger, dispatcher));
            m_Container.RegisterInstance<IDialogService>(new DialogService());
            return m_Container;
        }

        /// <summary>
        /// Starts the tool (a WPF application) on the device page and asks the server for its units.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            IUnityContainer container = CreateContainer(new ConfigServer.ConfigServer(), Dispatcher.CurrentDispatcher);
            DeviceRegistrationViewModel page = DeviceRegistrationViewModel.Instance;
            page.StartService();
            ((ConfigurationMan)container.Resolve<IConfigurationMan>()).Start();
            new Application().Run(new Window { Title = "Configuration Manager", DataContext = page, Content = page });
            page.StopService();
            page.Dispose();
        }
    }
}
