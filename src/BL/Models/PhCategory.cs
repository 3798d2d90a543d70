/*
 * Defines a named category with a media type; the Type setter notifies only on a real change, and
 * ModelMapper filters on Commercial.
 */
using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
  public class PhCategory : BaseNamedModel
  {
    private Solrovan.MediaType _type;
    public Solrovan.MediaType Type
    {
      get => _type;
      set
      {
        if (value == _type)
        {
          return;  
        }

        _type = value;
        OnPropertyChanged();
      }
    }
  }
}
