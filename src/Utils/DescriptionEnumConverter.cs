using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace MediaIntegration.Utils
{
    /// <summary>
    /// Description Enum Converter
    /// </summary>
    public class EnumToDescriptionConverter : EnumConverter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="type">Тип</param>
        public EnumToDescriptionConverter(System.Type type) : base(type) { }

        /// <summary>
        /// Override
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context,
            CultureInfo? culture, object? value, System.Type destination_type)
        {
            // Если назначение конвертации string
            if (destination_type == typeof(string))
            {
                // Если назначение конвертации не null
                if (value != null)
                {
                    // Берем информационный атрибут
                    if (value.GetType().GetMember(value.ToString()!).FirstOrDefault()?.GetCustomAttributes(
                        typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute result)

                        // Если информационный атрибут не null, возвращаем значение Description
                        return result.Description;
                }

                // Если выше условие не True, то возвращаем string
                return string.Empty;
            }

            // Иначе отправляем в конвертор базового класса
            return base.ConvertTo(context, culture, value, destination_type);
        }
    }
}
