/*
 * Checks that Stuff.Do awaits about a second before giving its string, and that RunSync passes
 * back a task's result or its own exception type.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Galvoza.Template;
using Xunit;

namespace Galvoza.Tests
{
    public class HelperTests
    {
        [Fact]
        public async Task StuffDoReturnsItsStringAfterAboutOneSecond()
        {
            var watch = Stopwatch.StartNew();
            Assert.Equal("Deone!", await new Stuff().Do());
            // This is only a lower bound, with 100 ms of slack for timer granularity.
            Assert.True(watch.ElapsedMilliseconds >= 900);
        }

        [Fact]
        public void RunSyncReturnsTheResultAndRethrowsTheTasksOwnException()
        {
            Assert.Equal(42, AsyncHelper.RunSync(async () => { await Task.Yield(); return 42; }));
            // Task.Yield makes each throw happen after the task has truly gone asynchronous.
            Assert.Throws<InvalidOperationException>(() => AsyncHelper.RunSync<int>(async () => { await Task.Yield(); throw new InvalidOperationException(); }));
            Assert.Throws<TimeoutException>(() => AsyncHelper.RunSync(async () => { await Task.Yield(); throw new TimeoutException(); }));
        }
    }
}
