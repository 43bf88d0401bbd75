/*
 * Maps an app id to a last-seen time through Get and Set, with storage left to implementers.
 */
using System;

namespace TelsaLor.Core.Operator;

public interface ILastSeenStore
{
    DateTimeOffset? Get(string appId);
    void Set(string appId, DateTimeOffset at);
}
