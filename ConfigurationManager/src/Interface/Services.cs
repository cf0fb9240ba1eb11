using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Model;

namespace ConfigurationManager.Interface
{
    /// <summary>
    /// The tool's link to the management server: requests go out, replies and unit changes come
    /// back as messenger messages; the units the server gave are read from the local register.
    /// </summary>
    public interface IConfigurationMan
    {
        void RequestCall(RequestObj request);
        void RequestCall(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand, List<BaseObj> lstData);
        BaseUnit GetUnitWithUID(Guid uuid);
        BaseConfig GetConfigWithUID(Guid uuid);
        List<ObjectList> GetMSObjectList(Guid uuid);
        bool IsDuplicatedDevice(Recorder recorder);
        bool IsDuplicatedCamera(Camera camera);
        UserGroup GetLoginUserGroup();
    }

    public interface IMessengerService
    {
        Messenger Messenger { get; }
        void SelectedUnitChanged(UnitModel unit);
        void DoLoading(bool bLoading);
        void ResCheckPopChangeMediaGateway(bool bChange);
        void AfterSelectedUnitFromAssignSiteTree(UnitModel unit);
        void AfterSelectedUnitFromAssignUserGroupTree(UnitModel unit);
    }

    public interface IDialogService
    {
        bool? ShowDialog(object owner, object viewModel);
        Window ShowWindow(object owner, object viewModel);
        FrameworkElement GetViewFromViewModel(object viewModel);
    }

    /// <summary>
    /// What a topic carries: a unit list, a reply (RequestObj) or a single result, read back with a
    /// cast by the handler.
    /// </summary>
    public class Message
    {
        public dynamic Payload;

        public Message(object payload)
        {
            Payload = payload;
        }
    }

    /// <summary>
    /// Handlers by topic. The same handler registered twice for a topic is kept once.
    /// </summary>
    public class Messenger
    {
        private readonly List<KeyValuePair<string, Delegate>> m_lstHandler = new List<KeyValuePair<string, Delegate>>();

        public void Register<T>(string topic, Action<T> handler)
        {
            lock (m_lstHandler)
            {
                if (!m_lstHandler.Any(h => h.Key == topic && h.Value.Equals(handler)))
                    m_lstHandler.Add(new KeyValuePair<string, Delegate>(topic, handler));
            }
        }

        /// <summary>
        /// Drops every handler of that recipient.
        /// </summary>
        public void DeRegister(object recipient)
        {
            lock (m_lstHandler)
                m_lstHandler.RemoveAll(h => h.Value.Target == recipient);
        }

        public void DeRegister<T>(string topic, Action<T> handler)
        {
            lock (m_lstHandler)
                m_lstHandler.RemoveAll(h => h.Key == topic && h.Value.Equals(handler));
        }

        public void Send(string topic, object payload)
        {
            List<Delegate> handlers;
            lock (m_lstHandler)
                handlers = m_lstHandler.Where(h => h.Key == topic).Select(h => h.Value).ToList();
            foreach (Action<Message> handler in handlers)
                handler(new Message(payload));
        }
    }
}
