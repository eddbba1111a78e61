/*
 * Single-method contract that receives an Action to enqueue.
 */
using System;

namespace CI.HttpClient.Core
{
    public interface IDispatcher
    {
        void Enqueue(Action action);
    }
}
