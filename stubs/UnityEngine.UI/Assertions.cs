// Stand-in for UnityEngine.Assertions.AssertionException (Unity engine): the exception of a failed assertion.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
    }
}
