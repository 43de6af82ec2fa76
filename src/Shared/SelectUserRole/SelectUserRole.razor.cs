/*
 * Renders the option items for a role drop-down. When Role is the admin role, only the plain user
 * role is offered. For any other role, there is one option per entry of Roles, and each option
 * uses its own text as both value and label.
 */
using Telnorex.CoffreFort.Portail.Model.Constants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Telnorex.CoffreFort.PortailWeb.Shared.SelectUserRole;
public class SelectUserRole : ComponentBase
{
    [Parameter]
    public string Role { get; set; }

    [Parameter]
    public List<string> Roles { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Role == UserRoleConstant.Admin)
        {
            builder.OpenComponent<MudSelectItem<string>>(0);
            builder.AddAttribute(1, "Value", UserRoleConstant.User);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, UserRoleConstant.User)));
            builder.CloseComponent();
        }
        else
        {
            // Roles must be set whenever Role is not the admin constant, because a null list
            // throws here. Reusing the same sequence numbers on every pass is how Blazor expects
            // loop bodies to be written.
            foreach (var role in Roles)
            {
                builder.OpenComponent<MudSelectItem<string>>(4);
                builder.AddAttribute(5, "Value", role);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, role)));
                builder.CloseComponent();
            }
        }
    }
}
