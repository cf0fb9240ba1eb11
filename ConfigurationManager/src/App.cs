// A unit of the device tree, as the device page names it.
global using Device = CommonLib.BaseUnit;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigurationManager.Interface;
using ConfigurationManager.Services;
using ConfigurationManager.View;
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
        /// The management server's stand-in, holding the units and records of
        /// ConfigServerUnits.txt beside the tool.
        /// </summary>
        public static ConfigServer.ConfigServer CreateServer()
        {
            ConfigServer.ConfigServer server = new ConfigServer.ConfigServer();
            server.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigServerUnits.txt"));
            return server;
        }

        /// <summary>
        /// Starts the tool (a WPF application): the device page and, beside it, the devices-to-sites
        /// and sites-to-user-groups pages, each in its view; then asks the server for its units,
        /// whose list fills every page.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            IUnityContainer container = CreateContainer(CreateServer(), Dispatcher.CurrentDispatcher);
            IMessengerService messenger = container.Resolve<IMessengerService>();
            DeviceRegistrationViewModel page = DeviceRegistrationViewModel.Instance;
            DeviceToSiteViewModel deviceToSite = new DeviceToSiteViewModel(messenger);
            SiteToUserGroupViewModel siteToUserGroup = new SiteToUserGroupViewModel(messenger);
            page.StartService();
            deviceToSite.StartService();
            siteToUserGroup.StartService();
            ((ConfigurationMan)container.Resolve<IConfigurationMan>()).Start();
            TabControl pages = new TabControl();
            pages.Items.Add(new TabItem { Header = "Devices", Content = new DeviceRegistrationView { DataContext = page } });
            pages.Items.Add(new TabItem { Header = "Devices to sites", Content = new AssignmentPageView { DataContext = deviceToSite } });
            pages.Items.Add(new TabItem { Header = "Sites to user groups", Content = new AssignmentPageView { DataContext = siteToUserGroup } });
            new Application().Run(new Window { Title = "Configuration Manager", DataContext = page, Content = pages });
            page.StopService();
            deviceToSite.StopService();
            siteToUserGroup.StopService();
            page.Dispose();
        }
    }
}
