/*
 * Process-wide cache of configuration dictionaries: one global dictionary, one per customer
 * identifier and one per customer group id, plus the email settings. All reads and writes go
 * through a single ReaderWriterLockSlim, so many readers can run together while writers are
 * exclusive. The joined getters copy references under the read lock and build the merged
 * dictionary after releasing it, so merging never blocks writers. The configuration setter fills
 * the entries, and the providers read them after loading any missing ones.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	internal static class ConfigurationHolder
	{
		/// <summary>
		/// Keyed by CustomerIdentifier, whose equality covers both customer id and group id, so the
		/// same customer under another group is a separate entry.
		/// </summary>
		private static readonly IDictionary<CustomerIdentifier, IReadOnlyDictionary<string, object>> CustomerConfigurations = new Dictionary<CustomerIdentifier, IReadOnlyDictionary<string,object>>();
		private static readonly IDictionary<int, IReadOnlyDictionary<string, object>> CustomerGroupConfigurations = new Dictionary<int, IReadOnlyDictionary<string, object>>();
		private static IReadOnlyDictionary<string, object> _globalConfigurationObject = null;
		private static EmailConfiguration _emailConfiguration = null;
		/// <summary>
		/// Guards every static field here. The default ReaderWriterLockSlim disallows recursion, so
		/// no method holding it may call another method of this class that takes it.
		/// </summary>
		private static readonly ReaderWriterLockSlim Lock = new ReaderWriterLockSlim();
		
		internal static void SetCustomerConfiguration(CustomerIdentifier customerIdentifier, IReadOnlyDictionary<string, object> customerConfiguration)
		{
			Lock.EnterWriteLock();
			try
			{
				// Indexer assignment adds or replaces, so reloading a customer overwrites the
				// earlier dictionary.
				CustomerConfigurations[customerIdentifier] = customerConfiguration;
			}
			finally
			{
				Lock.ExitWriteLock();
			}
		}
		internal static void SetCustomerGroupConfiguration(int customerGroupId, IReadOnlyDictionary<string, object> customerGroupConfiguration)
		{
			Lock.EnterWriteLock();
			try
			{
				CustomerGroupConfigurations[customerGroupId] = customerGroupConfiguration;
			}
			finally
			{
				Lock.ExitWriteLock();
			}
		}
		internal static void SetGlobalConfiguration(IReadOnlyDictionary<string, object> configuration)
		{
			Lock.EnterWriteLock();
			try
			{
				_globalConfigurationObject = configuration;
			}
			finally
			{
				Lock.ExitWriteLock();
			}
		}

		internal static bool ContainsConfigurationForCustomer(CustomerIdentifier customerIdentifier)
		{
			Lock.EnterReadLock();
			try
			{
				return CustomerConfigurations.ContainsKey(customerIdentifier);
			}
			finally
			{
				Lock.ExitReadLock();
			}
		}

		internal static bool ContainsConfigurationForCustomerGroup(int customerGroupId)
		{
			Lock.EnterReadLock();
			try
			{
				return CustomerGroupConfigurations.ContainsKey(customerGroupId);
			}
			finally
			{
				Lock.ExitReadLock();
			}
		}

		internal static IReadOnlyDictionary<string, object> GetCustomerConfiguration(CustomerIdentifier customerIdentifier)
		{
			Lock.EnterReadLock();
			try
			{
				IReadOnlyDictionary<string, object> configuration;
				// Returns null when the customer has no entry, rather than throwing.
				return CustomerConfigurations.TryGetValue(customerIdentifier, out configuration)
					? configuration
					: null;
			}
			finally
			{
				Lock.ExitReadLock();
			}
		}

		internal static IReadOnlyDictionary<string, object> GetGlobalConfiguration()
		{
			Lock.EnterReadLock();
			try
			{
				return _globalConfigurationObject;
			}
			finally
			{
				Lock.ExitReadLock();
			}
		}

		internal static IReadOnlyDictionary<string, object> GetCustomerConfigurationJoinedWithGlobal(CustomerIdentifier customerIdentifier)
		{
			Lock.EnterReadLock();
			IReadOnlyDictionary<string, object> globalConf;
			IReadOnlyDictionary<string, object> customerConf;
			try
			{
				globalConf = _globalConfigurationObject;
				// The indexer throws KeyNotFoundException when there is no entry, so callers must
				// load the customer first.
				customerConf = CustomerConfigurations[customerIdentifier];
			}
			finally
			{
				Lock.ExitReadLock();
			}
			// Copies the global pairs, appends the customer pairs and builds a fresh dictionary
			// with ToDictionary. Global must be non-null here, and the caller gets an object no
			// one else shares.
			return new ReadOnlyDictionary<string, object>(globalConf.ToDictionary(x => x.Key, x => x.Value).Concat(customerConf).ToDictionary(x => x.Key, x => x.Value));
		}
		internal static IReadOnlyDictionary<string, object> GetCustomerConfigurationJoinedWithGroupAndGlobal(CustomerIdentifier customerIdentifier, int customerGroupId)
		{
			Lock.EnterReadLock();
			IReadOnlyDictionary<string, object> globalConf;
			IReadOnlyDictionary<string, object> customerConf;
			IReadOnlyDictionary<string, object> customerGroupConf;
			try
			{
				globalConf = _globalConfigurationObject;
				customerConf = CustomerConfigurations[customerIdentifier];
				// Both lookups throw KeyNotFoundException on a missing entry, so the customer and
				// the group must both be loaded before this call.
				customerGroupConf = CustomerGroupConfigurations[customerGroupId];
			}
			finally
			{
				Lock.ExitReadLock();
			}
			// Merges in the order global, customer, group into a new read-only dictionary, built
			// after the lock is released.
			return new ReadOnlyDictionary<string, object>(globalConf.ToDictionary(x => x.Key, x => x.Value).Concat(customerConf).ToDictionary(x => x.Key, x => x.Value).Concat(customerGroupConf).ToDictionary(x => x.Key, x => x.Value));
		}
		internal static void RemoveCustomerConfiguration(CustomerIdentifier customerIdentifier)
		{
			Lock.EnterWriteLock();
			try
			{
				// Remove on an absent key returns false and leaves the cache unchanged.
				CustomerConfigurations.Remove(customerIdentifier);
			}
			finally
			{
				Lock.ExitWriteLock();
			}
		}

		internal static void SetEmailConfiguration(EmailConfiguration emailConfiguration)
		{
			Lock.EnterWriteLock();
			try
			{
				_emailConfiguration = emailConfiguration;
			}
			finally
			{
				Lock.ExitWriteLock();
			}
		}

		internal static EmailConfiguration GetEmailConfiguration()
		{
			Lock.EnterReadLock();
			try
			{
				return _emailConfiguration;
			}
			finally
			{
				Lock.ExitReadLock();
			}
		}
	}
}
