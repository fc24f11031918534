/*
 * Drives an ActionQueue component through the player's RunFrame to check when queued actions run.
 * Actions added from a thread-pool thread run in order and on the thread that runs the frames, but
 * only in the second frame after they were added. An action added from inside a running action
 * waits for the next frame.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.FrontEnd
{
    [Collection("Unity player")]
    public class ActionQueueTests
    {
        [Fact]
        public async Task ActionsQueuedFromAnotherThreadRunInOrderInTheFrameAfterTheyAreTakenIn()
        {
            ActionQueue queue = new GameObject("Action Queue").AddComponent<ActionQueue>();
            var ran = new List<string>();
            int ranOnThread = -1;

            // Awaiting the task means both Adds have finished before any frame runs.
            await Task.Run(() =>
            {
                queue.Add(() => { ran.Add("first"); ranOnThread = Thread.CurrentThread.ManagedThreadId; });
                queue.Add(() => ran.Add("second"));
            });
            Assert.Empty(ran);

            // The thread that runs the frames is the front-end's; it takes them in at the end of a frame.
            int frontEndThread = Thread.CurrentThread.ManagedThreadId;
            Player.RunFrame();
            // The first frame only takes the actions in; running them needs a second frame.
            Assert.Empty(ran);
            Player.RunFrame();

            Assert.Equal(new[] { "first", "second" }, ran);
            // The action ran on the thread that called RunFrame, not on the thread that added it.
            Assert.Equal(frontEndThread, ranOnThread);
        }

        [Fact]
        public void AnActionQueuedByAnActionWaitsForTheFollowingFrame()
        {
            ActionQueue queue = new GameObject("Action Queue").AddComponent<ActionQueue>();
            int runs = 0;
            queue.Add(() => { runs++; queue.Add(() => runs++); });

            Player.RunFrame();
            // Here the outer action was added on the thread that runs the frames, and it runs in
            // the first frame. The action it adds does not run in that same frame.
            Assert.Equal(1, runs);

            Player.RunFrame();
            Assert.Equal(2, runs);
        }
    }
}
