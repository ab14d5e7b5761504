/*
 * Links an IElasticView to the nearest ElasticViewBase above it so the view resizes and rearranges
 * when that root's viewport changes. If a root is reachable at attach time the link is made at
 * once; otherwise linking waits for the view's first SizeChanged. Linking calls Resize and
 * Rearrange once and subscribes to the root's viewport events. It also watches every element on
 * the path to the root and removes the behavior when one of them loses its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Quavatia.CustomControls;

using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    public class ElasticViewBehavior : Behavior
    {
        /// <summary>
        /// Elements from the view up to and including the root, kept so their PropertyChanged
        /// handlers can be removed on detach.
        /// </summary>
        private List<VisualElement> RootPath = new List<VisualElement>();
        IElasticView View { get; set; }
        ElasticViewBase Root { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            View = bindable as IElasticView;
            if (View != null)
            {
                // This walk only tests whether a root exists yet; the path it builds is discarded
                // and rebuilt in OnFirstRender.
                var dummy = new List<VisualElement>();
                Root = FindRootAndPath(View as VisualElement, ref dummy);
                // When no root is found yet, linking is deferred to the first size change of the
                // view.
                if (Root == null) InitOnFirstRender();
                else OnFirstRender(null, EventArgs.Empty);
            }
        }

        void InitOnFirstRender() => (View as VisualElement).SizeChanged += OnFirstRender;

        void OnFirstRender(object sender, EventArgs e)
        {
            View.Resize();
            View.Rearrange();
            var path = new List<VisualElement>();
            Root = FindRootAndPath(View as VisualElement, ref path);
            if (Root != null)
            {
                Root.ViewPortSizeChanged += OnViewPortSizeChanged;
                Root.ViewPortShapeChanged += OnViewPortShapeChanged;
                foreach (var node in path)
                {
                    RootPath.Add(node);
                    node.PropertyChanged += OnPathPropertyChanged;
                }

            }
            (View as VisualElement).SizeChanged -= OnFirstRender;
        }

        void OnPathPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A node whose Parent becomes null has left the tree, so the behavior removes itself,
            // which runs OnDetachingFrom and releases the subscriptions.
            if (e.PropertyName.Equals("Parent") && (sender as VisualElement).Parent == null)
            {
                (View as VisualElement).Behaviors.Remove(this);
            }
        }
        void OnViewPortShapeChanged(object sender, EventArgs e) => View.Rearrange();

        void OnViewPortSizeChanged(object sender, EventArgs e) => View.Resize();

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            if (Root != null)
            {
                Root.ViewPortSizeChanged -= OnViewPortSizeChanged;
                Root.ViewPortShapeChanged -= OnViewPortShapeChanged;
                foreach (var node in RootPath) node.PropertyChanged -= OnPathPropertyChanged;
            }
        }

        /// <summary>
        /// Follows Parent links upward, adding each element to path, and stops at the first
        /// ElasticViewBase, or returns null at the top; a view inside a Grid inside a root gives
        /// the path view, Grid, root.
        /// </summary>
        static ElasticViewBase FindRootAndPath(Element element, ref List<VisualElement> path)
        {
            if (element == null) return null;
            else
            {
                path.Add(element as VisualElement);
                if (element is ElasticViewBase elasticView) return elasticView;
                else return FindRootAndPath(element.Parent, ref path);
            }
        }
    }
}
