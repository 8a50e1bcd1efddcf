using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.Util
{
    /// <summary>
    /// A FIFO that runs queued tasks one at a time in order.
    /// </summary>
    internal class SerialTaskQueue
    {
        //queue tasks
        private readonly Queue<object> Jobs = new Queue<object>();

        //queue continuation actions
        private readonly Queue<Action<Task>> Continuations = new Queue<Action<Task>>();

        //a task is running.
        private bool Done = false;

        //run an action without continuation
        public void Execute(Action ActionDelegate)
        {
            ExecuteWithContinuation(ActionDelegate, null);
        }

        //run a Func<Task> without continuation
        public void ExecuteAsync(Func<Task> FuncDelegate)
        {
            ExecuteAsyncWithContinuation(FuncDelegate, null);
        }

        //run an action, then its continuation
        public void ExecuteWithContinuation(Action ActionDelegate, Action<Task> continueDelegate)
        {

            // The Jobs lock guards Done and both queues. Every job is queued together with its
            // continuation, even a null one, so the nth job always dequeues with the nth
            // continuation.
            lock (Jobs)
            {
                if (Done == true)
                {
                    //queue task when task is processing.
                    Jobs.Enqueue(ActionDelegate);

                    //queue continuation action when task is processing.
                    Continuations.Enqueue(continueDelegate);
                }
                else
                {
                    // Done is set inside the lock before the task starts, so a caller arriving at
                    // the same moment queues its work instead of starting a second task.
                    Done = true;

                    RunTask(ActionDelegate, continueDelegate);
                }
            }
        }


        //run a Func<Task>, then its continuation
        public void ExecuteAsyncWithContinuation(Func<Task> FuncDelegate, Action<Task> continueDelegate)
        {
            lock (Jobs)
            {
                // Same pairing and locking rule as the Action overload.
                if (Done == true)
                {
                    //queue task when task is processing.
                    Jobs.Enqueue(FuncDelegate);

                    //queue continuation action when task is processing.
                    Continuations.Enqueue(continueDelegate);
                }
                else
                {
                    Done = true;

                    RunTask(FuncDelegate, continueDelegate);
                }
            }
        }


        //create task and continue next queued task
        private void RunTask(object ActionObject, Action<Task> continueDelegate)
        {

            Task task = null;

            //Process Action
            if (ActionObject is Action ActionDelegate)
            {
                // ContinueWith without options runs after any outcome, so a faulted task still
                // runs its continuation and starts the next job.
                task = Task.Run(ActionDelegate);
            }
            //Process Func<Task>
            else
            {
                // Task.Run with a Func<Task> returns a proxy that completes only when the returned
                // task does, so the next job waits for the async work, not just the call.
                task = Task.Run(ActionObject as Func<Task>);
            }

            //before next task invokes,process continuation action to every task.
            task.ContinueWith(OnRunTaskCompleted, continueDelegate).ConfigureAwait(false);

        }

        //set after task invokes completed.
        private void OnRunTaskCompleted(Task task, object a)
        {
            //invoke continuation before task runs next queued task
            if (a is Action<Task> continue_task)
            {
                // This runs outside the lock and before the next queued job starts.
                try
                {
                    continue_task(task);
                }
                catch (Exception)
                {
                    // The queue moves on to the next job even when a continuation throws.
                }
            }

            // Done is cleared only when Jobs is empty under the lock. A job queued during
            // completion is therefore either picked up here or starts a fresh run.
            lock (Jobs)
            {
                //check task queue and continuation queue when task invokes completed
                //task queue and continuation queue have no object,then task is finish.
                if (Jobs.Count == 0)
                {
                    //treat as task is finished.
                    Done = false;
                }
                else
                {
                    //recover capacity
                    Jobs.TrimExcess();
                    Continuations.TrimExcess();

                    //dequeue next task and continuation action then run the task.
                    RunTask(Jobs.Dequeue(), Continuations.Dequeue());
                }
            }
        }

        public int PendingCount
        {
            // This counts waiting jobs only, not the running one. It is read without the lock.
            get { return Jobs.Count; }
        }
    }

}
