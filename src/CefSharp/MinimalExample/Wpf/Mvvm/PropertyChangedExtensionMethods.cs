/*
 * Setter helper for view models. It stores a new value into a backing field, raises
 * PropertyChanged with the name taken from a property lambda, and returns whether the value
 * changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CefSharp.MinimalExample.Wpf.Mvvm
{
    public static class PropertyChangedExtensionMethods
    {
        public static bool ChangeAndNotify<T>(this PropertyChangedEventHandler handler, ref T field, T value, Expression<Func<T>> memberExpression)
        {
            if (memberExpression == null)
            {
                throw new ArgumentNullException("memberExpression");
            }
            var body = memberExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("Lambda must return a property.");
            }
            // When the default comparer finds the values equal, the field is left untouched and no
            // event is raised.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            // For a lambda like () => Name inside a view model, the member's target is a constant
            // holding that instance, which is evaluated to serve as sender. Other lambda shapes
            // still store the value and return true but raise no event.
            var vmExpression = body.Expression as ConstantExpression;
            if (vmExpression != null)
            {
                object sender = Expression.Lambda(vmExpression).Compile().DynamicInvoke();
                if (handler != null)
                {
                    handler(sender, new PropertyChangedEventArgs(body.Member.Name));
                }
            }
            return true;
        }
    }
}
