/*
 * Reads a tab element's IsPreviewTab dependency property by name, caching the descriptor looked up
 * on the first call's element type and reusing it for every later tab.
 */
using System.ComponentModel;
using System.Windows;

namespace AddinsCommon
{
    class IsPreviewTabProperty
    {
        private DependencyPropertyDescriptor isPreviewTabDescriptor;

        public bool IsPreviewTab(UIElement tab)
        {
            if (isPreviewTabDescriptor == null)
            {
                isPreviewTabDescriptor = DependencyPropertyDescriptor.FromName("IsPreviewTab",
                    tab.GetType(), tab.GetType());
            }
            return (bool)isPreviewTabDescriptor.GetValue(tab);
        }
    }
}
