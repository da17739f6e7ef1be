// Stand-in for Designer of the WPFDesigner library (not served here): only the members InfraRead calls, written from
// those callers. A canvas holding DesignerComponents; it measures to the extent of its components.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPFDesigner
{
    public class Designer : Canvas, IEnumerable<DesignerComponent>
    {
        public void Add(DesignerComponent component)
        {
            Children.Add(component);
        }

        // takes the component off the canvas and detaches its content, so that the content can be put into a new component
        public bool Remove(DesignerComponent component)
        {
            if (!Children.Contains(component))
                return false;
            Children.Remove(component);
            component.Content = null;
            return true;
        }

        public void Clear()
        {
            foreach (var component in this.ToList())
                Remove(component);
        }

        // a copy, so that callers may remove while they enumerate
        public IEnumerator<DesignerComponent> GetEnumerator()
        {
            return Children.OfType<DesignerComponent>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            double width = 0, height = 0;
            foreach (UIElement child in Children)
            {
                double left = GetLeft(child), top = GetTop(child);
                width = System.Math.Max(width, (double.IsNaN(left) ? 0 : left) + child.DesiredSize.Width);
                height = System.Math.Max(height, (double.IsNaN(top) ? 0 : top) + child.DesiredSize.Height);
            }
            return new Size(width, height);
        }
    }
}
