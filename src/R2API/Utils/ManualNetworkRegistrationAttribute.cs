/*
 * Same empty, class-only marker attribute under another namespace; its presence on a class is its
 * only information.
 */
using System;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
