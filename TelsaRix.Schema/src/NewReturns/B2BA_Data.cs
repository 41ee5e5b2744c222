/*
 * Holds one Document_Details instance in docs and declares no validation rules.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class B2BA_Data
    {
        public Document_Details docs { get; set; }
    }
}
