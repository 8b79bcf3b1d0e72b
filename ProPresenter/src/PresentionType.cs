/*
 * Three kinds of presentation content; the default value, zero, is Movie.
 */
namespace ProPresenter
{
    public enum PresentionType
    {
        Movie,
        ImageGallery,
        PDF
    }
}
