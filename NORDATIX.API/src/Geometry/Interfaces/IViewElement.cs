/*
 * Contract for an element identified by a Guid; the shown implementations generate it when
 * constructed.
 */
namespace NORDATIX.API.Geometry.Interfaces;

public interface IViewElement
{
    Guid Id { get; }
}
