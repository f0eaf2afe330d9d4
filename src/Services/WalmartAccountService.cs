using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Data;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the Walmart account service
/// </summary>
public class WalmartAccountService
{
    #region Fields

    protected readonly IRepository<WalmartAccount> _accountRepository;

    #endregion

    #region Ctor

    public WalmartAccountService(IRepository<WalmartAccount> accountRepository)
    {
        _accountRepository = accountRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Checks whether the account has API credentials
    /// </summary>
    /// <param name="account">Account</param>
    /// <returns>True when both the client identifier and the client secret are set</returns>
    public static bool HasCredentials(WalmartAccount account)
    {
        return !string.IsNullOrWhiteSpace(account?.ClientId) && !string.IsNullOrWhiteSpace(account.ClientSecret);
    }

    /// <summary>
    /// Gets an account
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the account, null when none</returns>
    public virtual async Task<WalmartAccount> GetAccountByIdAsync(int accountId)
    {
        return await _accountRepository.GetByIdAsync(accountId);
    }

    /// <summary>
    /// Gets all accounts
    /// </summary>
    /// <param name="showHidden">Whether to include inactive accounts</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the accounts in display order</returns>
    public virtual async Task<IList<WalmartAccount>> GetAllAccountsAsync(bool showHidden = false)
    {
        return await _accountRepository.GetAllAsync(query => query
            .Where(account => showHidden || account.Active)
            .OrderBy(account => account.DisplayOrder)
            .ThenBy(account => account.Id));
    }

    /// <summary>
    /// Updates an account
    /// </summary>
    /// <param name="account">Account</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateAccountAsync(WalmartAccount account)
    {
        await _accountRepository.UpdateAsync(account);
    }

    #endregion
}
