/*
 * Holds the form values for one completion request, with data-annotation limits that match the
 * range checks OpenAiApiService.CreateCompletition repeats before calling the API.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;

namespace AldaVel.Data;

public class CompletitionInputModel
{
    [Required(ErrorMessage = "Response token count is required")]
    [Range(50, 1000, ErrorMessage ="Value should be whole number in range of 50 and 1000")]
    public int ResponseTokenCount { get; set; } = 50;

    [Required(ErrorMessage = "Creativity is required")]
    [Range(0.0, 2.0, ErrorMessage = "Value should be in range of 0 and 2")]
    public float Creativity { get; set; } = 0;

    [Required(ErrorMessage = "Input text is required")]
    [MaxLength(1000, ErrorMessage = "Input text should not be longer than 1000 tokens")]
    public string InputText { get; set; } = "";
}
