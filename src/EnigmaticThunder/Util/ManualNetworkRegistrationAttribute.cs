/*
 * Declares a memberless marker attribute that the compiler allows on classes only; it carries no
 * data.
 */
using System;

namespace EnigmaticThunder.Util
{
    [AttributeUsage(AttributeTargets.Class)] 
    public class ManualNetworkRegistrationAttribute : Attribute { }
}
