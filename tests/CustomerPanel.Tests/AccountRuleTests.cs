/*
 * Tests two account rules against a private copy of the seed database. The first builds an account
 * repository and a NumberOfFailedLoginChecker with a limit of two failures, then raises the
 * failed-sign-in counter step by step and resets it. The second checks whether password reminders
 * made 29 and 31 minutes ago are still valid.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.HashGenerator.Concrete;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Concrete;
using CustomerPanel.Data.Repositories.XL;
using CustomerPanel.Infrastructure.Configuration.Abstract;
using CustomerPanel.Security.Concrete;
using ErpDatabase;
using Xunit;

namespace CustomerPanel.Tests
{
    public class AccountRuleTests
    {
        /// <summary>
        /// Fixes the limit at 2, so the loop can show the overflow flag turning on only after the
        /// third failure.
        /// </summary>
        private class TwoFailuresAllowed : IApplicationConfigurationProvider
        {
            public int GetNumberOfAcceptableIncorrectLogin() => 2;
        }

        [Fact]
        public async Task TheFailedSignInCounterOverflowsPastTheAcceptableNumber()
        {
            // A temporary copy keeps the counter writes out of the shared seed file.
            var seed = Path.GetTempFileName();
            File.Copy(ErpConnectionManager.DefaultSeedPath(), seed, true);
            var repository = new AccountRepositoryXL(new ErpConnectionManager(seed), new HashGenerator(), null);
            var checker = new NumberOfFailedLoginChecker(repository, new TwoFailuresAllowed());

            // The check runs before each increment, so it sees the counts 0, 1, 2 and 3. Only at 3
            // (failures > 2) is the counter over the limit of two.
            for (var failures = 0; failures <= 3; failures++)
            {
                var response = await checker.CounterIsOverflow(1, 1);
                Assert.True(response.PasswordExists);
                Assert.Equal(failures > 2, response.CounterIsOverFlow);
                await repository.IncreaseCounterOfFailedLogins(1, 1, null);
            }

            await repository.ResetCounterOfFailedLogins(1, 1, null);
            Assert.False((await checker.CounterIsOverflow(1, 1)).CounterIsOverFlow);
            // With 99 as the second argument no password is found, so PasswordExists is false.
            Assert.False((await checker.CounterIsOverflow(1, 99)).PasswordExists);
        }

        [Theory]
        [InlineData(29, true)]
        [InlineData(31, false)]
        public void AReminderLinkIsValidForThirtyMinutes(int minutesAgo, bool valid)
        {
            var reminder = new PasswordReminder(1, 1, 1, DateTime.Now.AddMinutes(-minutesAgo), "jan@demo.example", "hash", "DEMO|JAN");
            Assert.Equal(valid, reminder.IsActual);
        }
    }
}
