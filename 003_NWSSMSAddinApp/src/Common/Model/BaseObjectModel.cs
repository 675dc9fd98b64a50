/*
 * Base for model objects that carry a load status and run registered callbacks on the UI thread
 * whenever that status is set. Setting LoadingStatus picks the callback chain for the new status,
 * hands it to Utilities.ExecuteOnUIThread, and then raises PropertyChanged. OnLoaded, OnLoading
 * and OnCached each add a callback, run that chain at once if the object is already in the
 * matching state, and return the object so calls can be chained. Clone pulls the status and every
 * public property marked with CloneableAttribute from another instance by reflection. Reset drops
 * all callbacks and moves the object to LoadStatus.New.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.Common.Model
{
    [Serializable]
    public abstract class BaseObjectModel : INotifyPropertyChanged
    {

        protected BaseObjectModel()
        { }
        /// <summary>
        /// Public field, so Clone, which copies only properties, never copies it; each instance
        /// keeps the GUID string it got when it was constructed.
        /// </summary>
        public string ID = Guid.NewGuid().ToString();
        /// <summary>
        /// Recreates the lock object when the field is null, so the lazy list getters in subclasses
        /// get a non-null object to lock on.
        /// </summary>
        protected object LockObject
        {
            get
            {
                if (m_LockObject == null)
                {
                    m_LockObject = new object();
                }
                return m_LockObject;
            }
        }
        private object m_LockObject = new object();
        [NonSerialized]
        private LoadStatus loadingStatus = LoadStatus.Cached;
        [NonSerialized]
        private Action<BaseObjectModel> m_onCached = null;
        [NonSerialized]
        private Action<BaseObjectModel> m_onLoaded = null;
        [NonSerialized]
        private Action<BaseObjectModel> m_onLoading = null;
        /// <summary>
        /// The attribute targets the event's compiler-generated backing field, so subscribers are
        /// left out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        [XmlIgnore]
        public virtual LoadStatus LoadingStatus
        {
            get
            {
                return loadingStatus;
            }
            set
            {
                loadingStatus = value;
                // Any status without its own case, such as New, runs the Cached callbacks.
                switch (loadingStatus)
                {
                    case LoadStatus.Cached:
                        Utilities.ExecuteOnUIThread(m_onCached, this);
                        break;
                    case LoadStatus.Loading:
                        Utilities.ExecuteOnUIThread(m_onLoading, this);
                        break;
                    case LoadStatus.Loaded:
                        Utilities.ExecuteOnUIThread(m_onLoaded, this);
                        break;
                    default:
                        Utilities.ExecuteOnUIThread(m_onCached, this);
                        break;
                }
                // Raised with null event args, so no property name is passed to listeners.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, null);
                }
            }
        }
        public BaseObjectModel OnLoaded(Action<BaseObjectModel> action)
        {
            // Removing before adding keeps a delegate that is registered twice in the chain only
            // once.
            m_onLoaded -= action;
            m_onLoaded += action;
            // The whole chain runs here, not just the new action, so callbacks registered earlier
            // run again when the object is already Loaded.
            if (loadingStatus == LoadStatus.Loaded)
            {
                Utilities.ExecuteOnUIThread(m_onLoaded, this);
            }
            return this;
        }
        public BaseObjectModel OnLoading(Action<BaseObjectModel> action)
        {
            m_onLoading -= action;
            m_onLoading += action;
            if (loadingStatus == LoadStatus.Loading)
            {
                Utilities.ExecuteOnUIThread(m_onLoading, this);
            }
            return this;
        }
        public BaseObjectModel OnCached(Action<BaseObjectModel> action)
        {
            m_onCached -= action;
            m_onCached += action;
            if (loadingStatus == LoadStatus.Cached)
            {
                Utilities.ExecuteOnUIThread(m_onCached, this);
            }
            return this;
        }
        /// <summary>
        /// Copies into this object from target, not the other way round. The status goes through
        /// the LoadingStatus setter, so this object's own callbacks and PropertyChanged fire before
        /// any property is copied.
        /// </summary>
        public virtual void Clone(BaseObjectModel target)
        {
            this.LoadingStatus = target.loadingStatus;
            var objType = target.GetType();
            var properties =
                objType.GetProperties(System.Reflection.BindingFlags.Instance |
                                       System.Reflection.BindingFlags.Public |
                                       System.Reflection.BindingFlags.GetProperty |
                                       System.Reflection.BindingFlags.SetProperty);
            foreach (var prop in properties)
            {
                var attrs = prop.GetCustomAttributes(true);
                // Only writable properties carrying CloneableAttribute, including inherited ones,
                // are copied. The attribute's constructor argument is never read.
                if (attrs.FirstOrDefault(x => x is CloneableAttribute) != null && prop.CanWrite)
                {
                    prop.SetValue(this, prop.GetValue(target, null), null);
                }
            }
        }
        public virtual void Reset()
        {
            m_onCached = null;
            m_onLoaded = null;
            m_onLoading = null;
            // The callbacks are cleared first, so the default branch of the setter finds
            // m_onCached already null.
            LoadingStatus = LoadStatus.New;
        }
        internal bool IsEventsHookedUp()
        {
            // True only when all three callback chains have at least one entry.
            return m_onCached != null && m_onLoaded != null && m_onLoading != null;
        }

    }

    /// <summary>
    /// Used to indicate if a model property can be cloned
    /// </summary>
    /// <remarks>
    /// See BaseObjectModel.Clone to see the required modifiers on the property getter/setter to
    /// be cloneable
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed class CloneableAttribute : Attribute
    {
        public CloneableAttribute()
        {
        }

        /// <summary>
        /// The flag is not stored, and Clone checks only whether the attribute is present, so
        /// Cloneable(false) still marks a property as cloneable.
        /// </summary>
        public CloneableAttribute(bool cloneable)
        {
        }
    }
}
