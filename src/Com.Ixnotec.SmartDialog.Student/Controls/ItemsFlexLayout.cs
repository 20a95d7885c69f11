/*
 * A flex layout that rebuilds its children from ItemsSource and ItemTemplate each time either
 * property is assigned. It creates one view per item, uses a DataTemplateSelector when one is
 * given, and sets each item as that view's binding context. It does not subscribe to changes
 * inside the collection, so only assigning a property causes a rebuild. When the layout already
 * has a width, the children share it equally.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.DataSource.Extensions;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class ItemsFlexLayout : FlexLayout {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ItemsFlexLayout), null, propertyChanged: (obj, oldVal, newVal) => {
                (obj as ItemsFlexLayout).ReloadChildren();
            });
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ItemsFlexLayout), null, propertyChanged: (obj, oldVal, newVal) => {
                (obj as ItemsFlexLayout).ReloadChildren();
            });

        public IEnumerable ItemsSource {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Called from both property-changed callbacks, so it runs again when the second of the two
        /// properties arrives.
        /// </summary>
        private void ReloadChildren() {
            // A null source clears the list.
            if (ItemsSource == null) this.Children.Clear();
            // With a source but no template, the existing children are left as they are.
            if (ItemsSource != null && ItemTemplate != null) {
                // Batching groups the clear and all the adds into one layout pass at BatchCommit.
                this.BatchBegin();
                this.Children.Clear();
                foreach (var item in ItemsSource) {
                    var template = ItemTemplate;
                    // The selector picks a template per item; no container is passed.
                    if (template is DataTemplateSelector templateSelector) template = templateSelector.SelectTemplate(item, null);
                    // The template's root must be a VisualElement, because its binding context and
                    // width are set below.
                    var itemView = template.CreateContent() as VisualElement;
                    itemView.BindingContext = item;
                    this.Children.Add(itemView);
                }
                // Before the first layout the width is 0, so no width requests are set. Example:
                // width 400 with 4 children gives each 400 / 4 - 4 = 96.
                if (this.Bounds.Width > 0) {
                    this.Children.ForEach(x => {
                        (x as VisualElement).WidthRequest = this.Bounds.Width / this.Children.Count - 4;
                    });
                }
                this.BatchCommit();
            }
        }
    }
}
