/*
 * Walks up the visual tree from an element to the nearest ancestor, or the element itself, whose
 * type is exactly the one given; subclasses do not match. The walk returns null at the root or at
 * any node that is not a Visual, such as a text run inside a text block.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace CMDB.Controls
{
    public static class VisualTree
    {
        public static object GetParent(object child, Type parentType)
        {
            for (DependencyObject dependencyObject = child as DependencyObject; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
            {
                if (dependencyObject.GetType() == parentType)
                {
                    return dependencyObject;
                }

                if (!(dependencyObject is Visual))
                {
                    break;
                }
            }

            return null;
        }
    }
}
