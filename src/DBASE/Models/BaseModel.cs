/*
 * Empty base class; OrmLiteSave.Save, through its constraint, accepts only types derived from it.
 */
namespace Faturacao.DBASE.Models
{
    public class BaseModel
    {
    }
}
