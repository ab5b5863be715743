/*
 * Bindable content for one onboarding page: a title, up to four description paragraphs, a button
 * caption and an image. Each setter compares the new value with the stored one and raises the
 * Prism property-changed notification only on a real change, so bound Xamarin.Forms views skip
 * redundant refreshes.
 */
using Prism.Mvvm;
using Xamarin.Forms;

namespace CPRMeter.Models
{
    public class OnBoarding : BindableBase
    {
        /// <summary>
        /// All fields start null, so a view bound before any setter runs shows no text and no
        /// image.
        /// </summary>
        string _title;
        string _descriptionPart1;
        string _descriptionPart2;
        string _descriptionPart3;
        string _descriptionPart4;
        string _buttonText;
        ImageSource _imageSource;
        public string Title
        {
            get => _title;
            set
            {
                // The static string.Equals is ordinal and case-sensitive, and it treats two nulls
                // as equal. Setting null on an unset title therefore raises no event.
                if (string.Equals(_title, value))
                    return;

                _title = value;
                // With no argument, Prism fills in the calling property's name, so handlers see
                // "Title". The field is assigned first so that handlers read the new value.
                OnPropertyChanged();
            }
        }
        public string DescriptionPart1
        {
            get => _descriptionPart1;
            set
            {
                if (string.Equals(_descriptionPart1, value))
                    return;

                _descriptionPart1 = value;
                OnPropertyChanged();
            }
        }
        public string DescriptionPart2
        {
            get => _descriptionPart2;
            set
            {
                if (string.Equals(_descriptionPart2, value))
                    return;
                _descriptionPart2 = value;
                OnPropertyChanged();
            }
        }
        public string DescriptionPart3
        {
            get => _descriptionPart3;
            set
            {
                if (string.Equals(_descriptionPart3, value))
                    return;

                _descriptionPart3 = value;
                OnPropertyChanged();
            }
        }
        public string DescriptionPart4
        {
            get => _descriptionPart4;
            set
            {
                if (string.Equals(_descriptionPart4, value))
                    return;

                _descriptionPart4 = value;
                OnPropertyChanged();
            }
        }
        public string ButtonText
        {
            get => _buttonText;
            set
            {
                if (string.Equals(_buttonText, value))
                    return;

                _buttonText = value;
                OnPropertyChanged();
            }
        }
        public ImageSource ImageSource
        {
            get => _imageSource;
            set
            {
                // This uses object.Equals, so two separately created sources count as different
                // unless the image source type overrides equality. Assigning such a source raises
                // the event.
                if (Equals(_imageSource, value))
                    return;

                _imageSource = value;
                OnPropertyChanged();
            }
        }
    }
}
