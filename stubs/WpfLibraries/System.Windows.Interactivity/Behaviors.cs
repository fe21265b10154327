// STAND-IN for System.Windows.Interactivity (Blend SDK), which no package registry serves: the
// behaviours the project calls. A behaviour attaches to one element, which an element's behaviour
// collection (Interaction.GetBehaviors) does when a behaviour is added to it.
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>A piece of behaviour attached to an element.</summary>
    public abstract class Behavior : Animatable
    {
        private readonly Type m_AssociatedType;
        private DependencyObject m_AssociatedObject;

        protected Behavior(Type pAssociatedType)
        {
            m_AssociatedType = pAssociatedType;
        }

        protected DependencyObject AssociatedObjectBase
        {
            get { return m_AssociatedObject; }
        }

        public void Attach(DependencyObject pObject)
        {
            if (pObject == m_AssociatedObject)
                return;
            if (m_AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to an element.");
            if (pObject != null && !m_AssociatedType.IsInstanceOfType(pObject))
                throw new InvalidOperationException("The behavior attaches to " + m_AssociatedType.Name + " only.");
            m_AssociatedObject = pObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            m_AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour for elements of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectBase; }
        }
    }

    /// <summary>The behaviours of one element: added ones are attached to it, removed ones detached.</summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject m_Owner;

        internal BehaviorCollection(DependencyObject pOwner)
        {
            m_Owner = pOwner;
        }

        protected override void InsertItem(int pIndex, Behavior pItem)
        {
            base.InsertItem(pIndex, pItem);
            pItem.Attach(m_Owner);
        }

        protected override void RemoveItem(int pIndex)
        {
            this[pIndex].Detach();
            base.RemoveItem(pIndex);
        }
    }

    /// <summary>The attached behaviour collections.</summary>
    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction), null);

        public static BehaviorCollection GetBehaviors(DependencyObject pObject)
        {
            var lBehaviors = (BehaviorCollection)pObject.GetValue(BehaviorsProperty);
            if (lBehaviors == null)
            {
                lBehaviors = new BehaviorCollection(pObject);
                pObject.SetValue(BehaviorsProperty, lBehaviors);
            }
            return lBehaviors;
        }
    }
}
