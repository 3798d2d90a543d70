/*
 * Models the covenantee tied to an API user, with change notification, model-state tracking and
 * validation that a user is chosen.
 */
using D23API.Base;

using FluentValidation;

using MediaIntegration.Properties;
using MediaIntegration.Utils;

using Newtonsoft.Json;

namespace MediaIntegration.BL.Models
{
  public sealed class Covenantee : BaseNotifyDataErrorInfoModel
  {
    public const string COVENANTEE_NAME_PREFIX = "ExtApiUser_";

    private int _userId;
    public int UserId
    {
      get => _userId;
      set
      {
        if (value == _userId)
        {
          return;
        }

        _userId = value;
        // Each real change re-raises error notification, marks the model Modified without
        // notifying, then notifies the property; this also happens in the constructor and when
        // ModelMapper fills a new instance.
        OnErrorsChanged();
        SetModelState(ModelStateEnum.Modified, false);
        OnPropertyChanged();
      }
    }

    private string _name;
    [JsonProperty(PropertyName = "name")]
    public string Name
    {
      get => _name;
      set
      {
        if (value == _name)
        {
          return;
        }

        _name = value;
        OnErrorsChanged();
        SetModelState(ModelStateEnum.Modified, false);
        OnPropertyChanged();
      }
    }

    public Covenantee() : base(new CovenanteeValidator())
    {
      Name = $"{COVENANTEE_NAME_PREFIX}_{Resources.DefaultApiUserName}";
    }
  }

  public class CovenanteeValidator : BaseDataErrorInfoNotifierValidator<Covenantee>
  {
    public CovenanteeValidator()
    {
      // FluentValidation's NotEmpty rejects the int default, so a UserId of 0 counts as no user
      // selected and produces this message.
      RuleFor(x => x.UserId)
        .NotEmpty()
        .WithMessage($"{Resources.NextValueMustBeSelectedDD} '{Resources.User}'");
    }
  }
}
