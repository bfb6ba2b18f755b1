/*
 * Marker attribute with no data; its presence on a member is the whole signal.
 */
using System;

namespace ValriRa.common.annotation
{
    class IgnoreCopy : Attribute
    {
    }
}
