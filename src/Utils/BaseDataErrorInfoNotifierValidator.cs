/*
 * Empty FluentValidation base that accepts only BaseDataErrorInfoNotifier-derived models; derived
 * validators supply every rule.
 */
using FluentValidation;

namespace MediaIntegration.Utils
{
    public abstract class BaseDataErrorInfoNotifierValidator<TModel> :
        AbstractValidator<TModel> where TModel : BaseDataErrorInfoNotifier
    {
        
    }
}
