using System;
using System.Linq;

using Quavatia.CustomControls;

using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    public class EntryCompletedBehavior : Behavior
    {
        /// <summary>
        /// If you wish to forcefully establish the next focus element, you must name the element
        /// x:Name="MyName" and set this property to MyName.
        /// The code will search from the root page to the elment with such name.
        /// </summary>
        public string NextFocusElementParent { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            (bindable as IEntryCompleted).Completed += EntryCompletedBehavior_Completed;
        }
        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            (bindable as IEntryCompleted).Completed -= EntryCompletedBehavior_Completed;
        }

        private void EntryCompletedBehavior_Completed(object sender, EventArgs e)
        {
            // With no target name, completing the entry only drops focus.
            if (NextFocusElementParent == null)
            {
                (sender as VisualElement).Unfocus();
            }
            else FocusOnNextAfter(sender as Element);
        }

        public void FocusOnNextAfter(Element element)
        {
            // The name is searched from the parent, climbing one level after each miss.
            var nextFocus = element?.Parent?.FindByName<VisualElement>(NextFocusElementParent);
            if (nextFocus != null)
            {
                // If the target refuses focus, its own EntryCompletedBehavior continues the chain;
                // First throws if it has none.
                if (!nextFocus.Focus())
                {
                    var parentBehavior = nextFocus.Behaviors.OfType<EntryCompletedBehavior>().First();
                    parentBehavior.FocusOnNextAfter(nextFocus);
                }
            }
            else FocusOnNextAfter(element.Parent);
        }
    }
}
