/*
 * Class attribute holding navigation options for a page; Animated defaults to true, the other
 * flags to false, and the types and text to null.
 */
using System;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NavigationPagePresentationAttribute : Attribute
    {
        public NavigationPagePresentationAttribute() 
        { 
        }
        public Type ViewModelType { get; set; }
        public Type ViewType { get; set; }
        public virtual bool IsModal { get; set; }
        public string Title { get; set; }
        public bool Animated { get; set; } = true;
        public virtual bool NoHistory { get; set; }
        public string Icon { get; set; }
    }
}
