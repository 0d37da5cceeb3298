/*
 * Picks the data template for each entry in a part list: a part view model marked as a branch gets
 * LineItemTemplate, and any other part view model gets PartItemTemplate, both found as resources
 * from the container.
 */
using System.Windows.Controls;
using System.Windows;

namespace PnIDModeler
{
    public class PartItemTemplateSelector:DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                var result = item as PnIDModeler.ViewModels.PartInfoViewModel ;
                if (result != null)
                {
                    if (result.IsBranch)
                        return element.FindResource("LineItemTemplate") as DataTemplate;
                    else
                        return element.FindResource("PartItemTemplate") as DataTemplate;
                }
            }
            // Reached when the container is not a framework element or the item is not a part view
            // model.
            return null;
        }


    }
}
