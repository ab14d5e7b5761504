/*
 * Builds the app's button looks as Xamarin.Forms Styles whose only setter installs a
 * VisualStateGroupList, so each look is carried entirely by named visual states and not by base
 * property setters. Each state property returns a new VisualState every time it is read. Each
 * group property gathers four of them, named Normal, Pressed, MouseOver and Disabled. The static
 * constructor reads each group once to fill the get-only Style properties. Styles for Button refer
 * to the custom control through the alias below, and the others target FrameButtonContainer and
 * drive its overlay color and opacity. A state only takes effect when the control enters it by
 * that exact name through the VisualStateManager, so a mismatched name means the state is never
 * applied.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using Button = Quavatia.CustomControls.Button;
using FrameButtonContainer = Quavatia.CustomControls.FrameButtonContainer;

namespace Quavatia.Styles
{
    /// <summary>
    /// A static class, so every consumer sees the same eight Style instances, which the static
    /// constructor builds once.
    /// </summary>
    public static class ButtonStyle
    {
        /// <summary>
        /// The getter returns the value captured when the type initializes; Xamarin.Forms Color is
        /// a struct, so this holds a snapshot of Colors.BlueButtonText taken at that moment.
        /// </summary>
        public static Color TextColor { get; } = Colors.BlueButtonText;
        /// <summary>
        /// Captured once at type initialization, in the same way as TextColor, from
        /// Colors.SubtleAccent.
        /// </summary>
        public static Color BackgroundColor { get; } = Colors.SubtleAccent;
        /// <summary>
        /// A double copied from Parameters.ButtonBorderWidth when the type initializes; later reads
        /// return that copy.
        /// </summary>
        public static double BorderWidth { get; } = Parameters.ButtonBorderWidth;
        /// <summary>
        /// Returns half the font size: a 16-point font gives a radius of 8 and a 24-point font
        /// gives 12. The result scales linearly, so zero gives zero and a negative size gives a
        /// negative radius. It is a method because it needs the caller's font size.
        /// </summary>
        public static double CornerRadius(double FontSize) => 0.5 * FontSize;

        #region XFButton

        /// <summary>
        /// Disabled look shared by the blue and red XF groups. Because the property is
        /// expression-bodied, each group gets its own new VisualState and not one shared instance.
        /// Besides greying the text and border, it forces Scale to 1 and hides the shadow by
        /// setting ShadowEffect opacity to 0, while keeping the same shadow color and radius as
        /// Normal.
        /// </summary>
        public static VisualState XFButtonDisabledState => new VisualState
        {
            Name = "Disabled",
            Setters =
                    {
                        new Setter
                        {
                            // Border and text both take Colors.Disabled, and the background turns
                            // to AlraniaGrayVeryLight. The padding of 10 left and right and 0 top
                            // and bottom matches the enabled blue and red states, so the content
                            // does not shift when the button becomes disabled.
                            Property = Frame.BorderColorProperty,
                            Value = Colors.Disabled
                        },
                        new Setter
                        {
                            Property = Button.TextColorProperty,
                            Value = Colors.Disabled
                        },
                         new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.AlraniaGrayVeryLight
                        },
                        new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                        new Setter
                        {
                            Property = VisualElement.ScaleProperty,
                            Value = 1
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 5
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0,10,0)
                        }
                    }
        };
        /// <summary>
        /// Assigned once in the static constructor from XFBlueVisualStateGroup and targets the
        /// custom Button; as a get-only auto-property it cannot be reassigned anywhere else.
        /// </summary>
        public static Style XFBlueStyle { get; }
        /// <summary>
        /// Lists the four blue states. A new group and new states are created on each read, so the
        /// group stored inside XFBlueStyle is a separate instance from any group that other code
        /// obtains from this property.
        /// </summary>
        public static VisualStateGroup XFBlueVisualStateGroup => new VisualStateGroup
        {
            States =
                {
                    XFBlueNormalState,
                    XFBluePressedState,
                    XFBlueMouseOverState,
                    XFButtonDisabledState
                }
        };
        /// <summary>
        /// Resting blue look: blue text and border over SubtleAccent, with a shadow of radius 5 at
        /// 0.65 opacity. The text and background colors equal TextColor and BackgroundColor above
        /// but are read straight from Colors.
        /// </summary>
        public static VisualState XFBlueNormalState => new VisualState
        {
            Name = "Normal",
            Setters =
                    {
                        new Setter
                        {
                            // Frame.HasShadow is false in every XF state, so the shadow is
                            // controlled through the ShadowEffect attached values and not through
                            // the Frame's own shadow flag.
                            Property = Button.TextColorProperty,
                            Value = Colors.BlueButtonText
                        },
                         new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.SubtleAccent
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.BlueButtonText
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 5
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.65
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0,10,0)
                        }
                    }
        };
        /// <summary>
        /// Pressed differs from Normal only in the border, which turns Accent instead of
        /// BlueButtonText, and in a tighter, darker shadow: the radius drops from 5 to 2 and the
        /// opacity rises from 0.65 to 0.85.
        /// </summary>
        public static VisualState XFBluePressedState => new VisualState
        {
            Name = "Pressed",
            Setters =
                    {
                        new Setter
                        {
                            // Text color, background, corner percentage and padding repeat the
                            // Normal values, so only the border and the shadow change while the
                            // button is held.
                            Property = Button.TextColorProperty,
                            Value = Colors.BlueButtonText
                        },
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.SubtleAccent
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.Accent
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 2
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.85
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0,10,0)
                        }
                    }
        };
        /// <summary>
        /// MouseOver takes the Accent border of Pressed but keeps the Normal shadow of radius 5 at
        /// 0.65, so hovering changes only the border color.
        /// </summary>
        public static VisualState XFBlueMouseOverState => new VisualState
        {
            Name = "MouseOver",
            Setters =
                    {
                        new Setter
                        {
                            // The three enabled blue states set the same nine properties. When the
                            // VisualStateManager leaves a state it removes that state's setters,
                            // so Scale, which only Disabled sets, falls back to the button's own
                            // value once the button is enabled again.
                            Property = Button.TextColorProperty,
                            Value = Colors.BlueButtonText
                        },
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.SubtleAccent
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.Accent
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 5
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.65
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0,10,0)
                        }
                    }
        };

        /// <summary>
        /// Red counterpart of XFBlueStyle, built the same way in the static constructor and also
        /// targeting the custom Button.
        /// </summary>
        public static Style XFRedStyle { get; }
        /// <summary>
        /// Reuses XFButtonDisabledState, so a disabled red button looks identical to a disabled
        /// blue one: grey text and border, an AlraniaGrayVeryLight background and a shadow at
        /// opacity 0.
        /// </summary>
        public static VisualStateGroup XFRedVisualStateGroup => new VisualStateGroup
        {
            States =
                {
                    XFRedNormalState,
                    XFRedPressedState,
                    XFRedMouseOverState,
                    XFButtonDisabledState
                }
        };
        /// <summary>
        /// Resting red look: RedButtonText for both text and border over AlraniaRedVeryLight, with
        /// the same corner percentage, shadow and padding as the blue Normal state.
        /// </summary>
        public static VisualState XFRedNormalState => new VisualState
        {
            Name = "Normal",
            Setters =
                    {
                        new Setter
                        {
                            // Thickness(10,0) sets left and right to 10 and top and bottom to 0,
                            // the same padding that the blue states write as Thickness(10,0,10,0).
                            // Here the padding setter comes fourth, but the setters in a state
                            // each target a different property, so their order does not change the
                            // result.
                            Property = Button.TextColorProperty,
                            Value = Colors.RedButtonText
                        },
                         new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.AlraniaRedVeryLight
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.RedButtonText
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0)
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 5
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.65
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        }
                    }
        };
        /// <summary>
        /// Pressed swaps the border to Colors.Error and tightens the shadow to radius 2 at opacity
        /// 0.85, mirroring the blue Pressed state.
        /// </summary>
        public static VisualState XFRedPressedState => new VisualState
        {
            Name = "Pressed",
            Setters =
                    {
                        new Setter
                        {
                            // Text and background stay at their Normal values, so the press
                            // feedback is limited to the border and the shadow.
                            Property = Button.TextColorProperty,
                            Value = Colors.RedButtonText
                        },
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.AlraniaRedVeryLight
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.Error
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0)
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 2
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.85
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        }
                    }
        };
        /// <summary>
        /// MouseOver changes only the border, to AlraniaRedLight, and keeps the Normal shadow. In
        /// the blue group hover and press share the Accent border, but here hover and press each
        /// use a different border color.
        /// </summary>
        public static VisualState XFRedMouseOverState => new VisualState
        {
            Name = "MouseOver",
            Setters =
                    {
                        new Setter
                        {
                            // No enabled red state sets Scale. When the button leaves the shared
                            // Disabled state, its Scale of 1 is removed and the control's own
                            // Scale applies again.
                            Property = Button.TextColorProperty,
                            Value = Colors.RedButtonText
                        },
                        new Setter
                        {
                            Property = VisualElement.BackgroundColorProperty,
                            Value = Colors.AlraniaRedVeryLight
                        },
                        new Setter
                        {
                            Property = Frame.BorderColorProperty,
                            Value = Colors.AlraniaRedLight
                        },
                        new Setter
                        {
                            Property = Layout.PaddingProperty,
                            Value = new Thickness(10,0)
                        },
                         new Setter
                        {
                            Property = Button.CornerRadiusPercentageProperty,
                            Value = 0.3f
                        },
                         new Setter
                        {
                            Property = Effects.ShadowEffect.ColorProperty,
                            Value = Color.Black
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.RadiusProperty,
                            Value = 5
                        },
                        new Setter
                        {
                            Property = Effects.ShadowEffect.OpacityProperty,
                            Value = 0.65
                        },
                        new Setter
                        {
                            Property = Frame.HasShadowProperty,
                            Value = false
                        }
                    }
        };
        #endregion XFButton

        /// <summary>
        /// Targets FrameButtonContainer. Border and background are transparent in every state, so
        /// all interaction feedback comes from the container's overlay.
        /// </summary>
        public static Style IBBorderlessButtonStyle { get; }
        /// <summary>
        /// The three interactive states tint with black at rising strength, 0 at rest, 0.04 on
        /// hover and 0.12 when pressed, and Disabled switches to a white wash.
        /// </summary>
        public static VisualStateGroup IBBorderlessButtonVisualStateGroup => new VisualStateGroup()
        {
            States =
                {
                    IBBorderlessButtonNormalState,
                    IBBorderlessButtonPressedState,
                    IBBorderlessButtonMouseOverState,
                    IBBorderlessDisabledState
                }
        };
        /// <summary>
        /// Opacity 0 keeps the overlay invisible at rest. The overlay color is set to black here as
        /// in Pressed and MouseOver, so moving among these three changes only the overlay opacity.
        /// </summary>
        public static VisualState IBBorderlessButtonNormalState => new VisualState
        {
            Name = "Normal",
             Setters =
            {
                new Setter
                {
                    // A transparent border and background plus HasShadow false leave the container
                    // with no visible frame of its own.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Pressed raises the black overlay to 0.12, three times the hover strength of 0.04.
        /// </summary>
        public static VisualState IBBorderlessButtonPressedState => new VisualState
        {
            Name = "Pressed",
             Setters =
            {
                new Setter
                {
                    // The border, background and shadow setters repeat the Normal values, so the
                    // overlay is the only visible change.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.12
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Hover uses a faint black overlay of 0.04, between rest at 0 and pressed at 0.12.
        /// </summary>
        public static VisualState IBBorderlessButtonMouseOverState => new VisualState
        {
            Name = "MouseOver",
             Setters =
            {
                new Setter
                {
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.04
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Disabled lightens the content instead of darkening it: a white overlay at 0.38 opacity,
        /// while the frame stays transparent.
        /// </summary>
        public static VisualState IBBorderlessDisabledState => new VisualState
        {
            Name = "Disabled",
             Setters =
            {
                new Setter
                {
                    // The color switches from black to white only here. Every other borderless
                    // state sets it back to black, so leaving Disabled restores the black tint
                    // whichever state comes next.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.White
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.38
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };

        /// <summary>
        /// Uses the same overlay scheme as the borderless style, but no state sets
        /// Frame.BorderColor, so the container keeps its own border color in all four states.
        /// </summary>
        public static Style IBOutlinedButtonStyle { get; }
        /// <summary>
        /// State order and overlay values match IBBorderlessButtonVisualStateGroup: 0 at rest, 0.12
        /// pressed, 0.04 on hover and white at 0.38 when disabled.
        /// </summary>
        public static VisualStateGroup IBOutlinedButtonVisualStateGroup => new VisualStateGroup()
        {
            States =
                {
                    IBOutlinedButtonNormalState,
                    IBOutlinedButtonPressedState,
                    IBOutlinedButtonMouseOverState,
                    IBOutlinedButtonDisabledState
                }
        };
        /// <summary>
        /// The background stays transparent so the outline and the content show through. The only
        /// difference from the borderless Normal state is the missing border setter.
        /// </summary>
        public static VisualState IBOutlinedButtonNormalState => new VisualState
        {
            Name = "Normal",
             Setters =
            {
                new Setter
                {
                    // Black at opacity 0 leaves the content untouched while the button is at rest.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },
               new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Pressed raises only the overlay opacity, to 0.12; background and shadow keep their
        /// Normal values.
        /// </summary>
        public static VisualState IBOutlinedButtonPressedState => new VisualState
        {
            Name = "Pressed",
             Setters =
            {
                new Setter
                {
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.12
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Hover raises only the overlay opacity, to 0.04.
        /// </summary>
        public static VisualState IBOutlinedButtonMouseOverState => new VisualState
        {
            Name = "MouseOver",
             Setters =
            {
                new Setter
                {
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.04
                },

                 new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Disabled washes the content with white at 0.38 and still leaves the border color alone.
        /// </summary>
        public static VisualState IBOutlinedButtonDisabledState => new VisualState
        {
            Name = "Disabled",
             Setters =
            {
                new Setter
                {
                    // The switch to white here is undone by whichever state is entered next, since
                    // each of the other three sets the overlay color back to black.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.White
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.38
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },
                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };

        /// <summary>
        /// Borrows the borderless Normal, Pressed and MouseOver states but replaces Disabled with
        /// an inline state identical to Normal, so a disabled context-menu button shows no overlay
        /// wash at all.
        /// </summary>
        public static Style ContextMenuButtonStyle { get; }
        /// <summary>
        /// The Disabled state is written inline instead of as its own property. Like the borrowed
        /// states it is created anew each time this property is read, and the static constructor
        /// reads it once.
        /// </summary>
        public static VisualStateGroup ContextMenuButtonVisualStateGroup
          => new VisualStateGroup()
          {
              States =
                {
                    IBBorderlessButtonNormalState,
                    IBBorderlessButtonPressedState,
                    IBBorderlessButtonMouseOverState,
                    new VisualState{Name = "Disabled",
                        Setters =
                        {
                            new Setter
                            {
                                // A black overlay at opacity 0 with transparent border and
                                // background: the same five setters and values as
                                // IBBorderlessButtonNormalState.
                                Property = FrameButtonContainer.OverlayColorProperty,
                                Value = Color.Black
                            },

                            new Setter
                            {
                                Property = FrameButtonContainer.OverlayOpacityProperty,
                                Value = 0
                            },

                            new Setter
                            {
                                Property = Frame.BorderColorProperty,
                                Value = Color.Transparent
                            },

                            new Setter
                            {
                                Property = VisualElement.BackgroundColorProperty,
                                Value = Color.Transparent
                            },

                            new Setter
                            {
                                Property = Frame.HasShadowProperty,
                                Value = false
                            }
                        }
                    }
                }
          };

        /// <summary>
        /// Variant for FrameButtonContainer that also drives a ShadowEffect and uses a white
        /// overlay, which lightens the face on interaction. It sets neither border nor background,
        /// so those come from the container itself.
        /// </summary>
        public static Style IBButtonStyle { get; }
        /// <summary>
        /// The white overlay steps from 0 at rest to 0.08 on hover and 0.32 when pressed. Disabled
        /// darkens with black at 0.38 and sets the shadow opacity to 0.
        /// </summary>
        public static VisualStateGroup IBButtonVisualStateGroup => new VisualStateGroup()
        {
            States =
                {
                    IBNormalState,
                    IBPressedState,
                    IBMouseOverState,
                    IBDisabledState
                }
        };
        /// <summary>
        /// Rest: a white overlay kept invisible at opacity 0, and a black shadow of radius 5 at
        /// 0.65.
        /// </summary>
        public static VisualState IBNormalState => new VisualState
        {
            Name = "Normal",
             Setters =
            {
                new Setter
                {
                    // HasShadow stays false in all four states, so the shadow is handled through
                    // the ShadowEffect values set here.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.White
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.ColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.RadiusProperty,
                    Value = 5
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.OpacityProperty,
                    Value = 0.65
                },
                     new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Pressed lightens the face with white at 0.32 and tightens the shadow to radius 2 at
        /// 0.85, the same shadow change that the XF Pressed states make.
        /// </summary>
        public static VisualState IBPressedState => new VisualState
        {
            Name = "Pressed",
             Setters =
            {
                new Setter
                {
                    // The overlay color stays white, as in Normal and MouseOver, so entering
                    // Pressed changes only its opacity.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.White
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.32
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.ColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.RadiusProperty,
                    Value = 2
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.OpacityProperty,
                    Value = 0.85
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Hover keeps the resting shadow of radius 5 at 0.65 and adds a light white overlay at
        /// 0.08.
        /// </summary>
        public static VisualState IBMouseOverState => new VisualState
        {
            Name = "MouseOver",
             Setters =
            {
                new Setter
                {
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.White
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.08
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.ColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.RadiusProperty,
                    Value = 5
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.OpacityProperty,
                    Value = 0.65
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };
        /// <summary>
        /// Disabled turns the overlay to black at 0.38 to dim the control and sets the shadow
        /// opacity to 0. It sets no ShadowEffect color, so once the previous state's color setter
        /// is removed the control's own value applies.
        /// </summary>
        public static VisualState IBDisabledState => new VisualState
        {
            Name = "Disabled",
             Setters =
            {
                new Setter
                {
                    // Black is set here only; every enabled IB state sets the overlay color back
                    // to white when entered.
                    Property = FrameButtonContainer.OverlayColorProperty,
                    Value = Color.Black
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.38
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.RadiusProperty,
                    Value = 5
                },

                new Setter
                {
                    Property = Effects.ShadowEffect.OpacityProperty,
                    Value = 0
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                }
            }
        };


        /// <summary>
        /// Targets the custom Button and keeps it flat: transparent border and background, no
        /// shadow, Scale 1 and a corner percentage of 0.2 in every state, with the overlay opacity
        /// supplying the feedback.
        /// </summary>
        public static Style TextButtonStyle { get; }
        /// <summary>
        /// Overlay opacity steps from 0 at rest to 0.08 on hover and 0.32 when pressed, then back
        /// to 0 for Disabled, which dims through its text color instead.
        /// </summary>
        public static VisualStateGroup TextButtonVisualStateGroup => new VisualStateGroup()
        {
            States =
                {
                    TBNormalState,
                    TBPressedState,
                    TBMouseOverState,
                    TBDisabledState
                }
        };
        /// <summary>
        /// Rest: no overlay, full opacity and the corner percentage of 0.2 that every text-button
        /// state shares.
        /// </summary>
        public static VisualState TBNormalState => new VisualState
        {
            Name = "Normal",
             Setters =
            {
                new Setter
                {
                    // Apart from the overlay opacity, the values in the three enabled TB states
                    // are identical, so moving among them changes only the overlay.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                },
            }
        };
        /// <summary>
        /// Pressed shows the strongest overlay of this group, at 0.32.
        /// </summary>
        public static VisualState TBPressedState => new VisualState
        {
            Name = "Pressed",
             Setters =
            {
                new Setter
                {
                    // Border, background, shadow, scale and corners repeat the Normal values.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.32
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                }
            }
        };
        /// <summary>
        /// Hover uses 0.08, a quarter of the pressed overlay strength of 0.32.
        /// </summary>
        public static VisualState TBMouseOverState => new VisualState
        {
            Name = "MouseOver",
             Setters =
            {
                new Setter
                {
                    // The same shared values as Normal and Pressed; only the overlay setter below
                    // differs.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.08
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                }
            }
        };
        /// <summary>
        /// Disabled is the only TB state that sets the text color. On leaving it that setter is
        /// removed and the button's own text color returns.
        /// </summary>
        public static VisualState TBDisabledState => new VisualState
        {
            Name = "Disabled",
             Setters =
            {
                new Setter
                {
                    // The overlay goes back to 0 in this state, so the disabled look comes from
                    // the Colors.Disabled text and not from a tint.
                    Property = Button.TextColorProperty,
                    Value = Colors.Disabled
                },
                new Setter
                {
                    Property = Frame.OpacityProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.65
                },
                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                }
            }
        };


        /// <summary>
        /// Custom Button style that, next to the text-button look, adds a constant Colors.Disabled
        /// border and horizontal padding of 10. Its enabled states differ only in overlay opacity.
        /// </summary>
        public static Style OutlinedStyle { get; }
        /// <summary>
        /// The MouseOver entry is OulinedMouseOverState, listed third like the hover state of every
        /// other group.
        /// </summary>
        public static VisualStateGroup OutlinedButtonVisualStateGroup => new VisualStateGroup()
        {
            States =
                {
                    OutlinedNormalState,
                    OutlinedPressedState,
                    OulinedMouseOverState,
                    OutlinedDisabledState
                }
        };
        /// <summary>
        /// Rest: border Colors.Disabled, transparent background, overlay 0, corners 0.2, and
        /// padding of 10 left and right with 0 top and bottom.
        /// </summary>
        public static VisualState OutlinedNormalState => new VisualState
        {
            Name = "Normal",
             Setters =
            {
                new Setter
                {
                    // The border color is the same in all four outlined states, so the outline
                    // does not change with interaction.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },
                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Colors.Disabled
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                },

                new Setter
                {
                    Property = Layout.PaddingProperty,
                    Value = new Thickness(10,0)
                },
            }
        };
        /// <summary>
        /// Pressed raises only the overlay opacity, to 0.32.
        /// </summary>
        public static VisualState OutlinedPressedState => new VisualState
        {
            Name = "Pressed",
             Setters =
            {
                new Setter
                {
                    // Padding and border match Normal, so pressing does not move the content or
                    // change the outline.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },
                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Colors.Disabled
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.32
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                },

                new Setter
                {
                    Property = Layout.PaddingProperty,
                    Value = new Thickness(10,0)
                },
            }
        };
        /// <summary>
        /// Hover raises only the overlay opacity, to 0.08.
        /// </summary>
        public static VisualState OulinedMouseOverState => new VisualState
        {
            Name = "MouseOver",
             Setters =
            {
                new Setter
                {
                    // All other values repeat Normal, so the hover tint is the sole visible
                    // change.
                    Property = Frame.OpacityProperty,
                    Value = 1
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },
                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Colors.Disabled
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0.08
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                },

                new Setter
                {
                    Property = Layout.PaddingProperty,
                    Value = new Thickness(10,0)
                },
            }
        };
        /// <summary>
        /// Disabled adds the Colors.Disabled text color and resets the overlay to 0, as the TB
        /// Disabled state does. It keeps the same border and padding, so the layout does not shift
        /// when the button is disabled.
        /// </summary>
        public static VisualState OutlinedDisabledState => new VisualState
        {
            Name = "Disabled",
             Setters =
            {
                new Setter
                {
                    // Only this outlined state sets the text color; leaving it removes the setter
                    // and the button's own text color applies again.
                    Property = Button.TextColorProperty,
                    Value = Colors.Disabled
                },
                new Setter
                {
                    Property = Frame.OpacityProperty,
                    Value = 1
                },
                 new Setter
                {
                    Property = Frame.HasShadowProperty,
                    Value = false
                },
                new Setter
                {
                    Property = Frame.BorderColorProperty,
                    Value = Colors.Disabled
                },

                new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                },

                new Setter
                {
                    Property = VisualElement.ScaleProperty,
                    Value = 1
                },

                new Setter
                {
                    Property = VisualElement.OpacityProperty,
                    Value = 0.65
                },

                new Setter
                {
                    Property = FrameButtonContainer.OverlayOpacityProperty,
                    Value = 0
                },

                new Setter
                {
                    Property = Button.CornerRadiusPercentageProperty,
                    Value = 0.2f
                },

                new Setter
                {
                    Property = Layout.PaddingProperty,
                    Value = new Thickness(10,0)
                },
            }
        };


        /// <summary>
        /// An explicit static constructor, so C# runs it once, right before the first access to any
        /// member of ButtonStyle and after the TextColor, BackgroundColor and BorderWidth
        /// initializers. If any Colors, Parameters or property field it touches throws, type
        /// initialization fails and every later access to ButtonStyle throws
        /// TypeInitializationException.
        /// </summary>
        static ButtonStyle()
        {
            // Because of the alias, TargetType here is Quavatia.CustomControls.Button and not the
            // Xamarin.Forms Button, so this style is meant for that custom control.
            XFBlueStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        // This single setter assigns the attached VisualStateGroups property. Its
                        // list holds one group, whose states the XFBlueVisualStateGroup getter
                        // creates fresh at this point.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            XFBlueVisualStateGroup
                        }
                    }
                }
            };


            // Same shape as XFBlueStyle, differing only in the group it installs.
            XFRedStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        // Reading XFRedVisualStateGroup here also builds a fresh copy of
                        // XFButtonDisabledState, separate from the copy inside XFBlueStyle.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            XFRedVisualStateGroup
                        }
                    }
                }
            };

            // FrameButtonContainer is the target of the IB and context-menu styles; their states
            // set its OverlayColor and OverlayOpacity properties.
            IBBorderlessButtonStyle = new Style(typeof(FrameButtonContainer))
            {
                Setters =
                {
                    new Setter
                    {
                        // The borderless group is read once here and stored in the style; later
                        // reads of the property produce new, unrelated instances.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            IBBorderlessButtonVisualStateGroup
                        }
                    }
                }
            };


            // Same construction as the borderless style; only the installed group differs, and it
            // leaves the border color to the container.
            IBOutlinedButtonStyle = new Style(typeof(FrameButtonContainer))
            {
                Setters =
                {
                    new Setter
                    {
                        // Installs IBOutlinedButtonVisualStateGroup as the only group in the list.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            IBOutlinedButtonVisualStateGroup
                        }
                    }
                }
            };


            // Targets FrameButtonContainer like the borderless style, whose enabled states it
            // reuses.
            ContextMenuButtonStyle = new Style(typeof(FrameButtonContainer))
            {
                Setters =
                {
                    new Setter
                    {
                        // Reading ContextMenuButtonVisualStateGroup creates fresh borderless
                        // Normal, Pressed and MouseOver states, so this style shares no state
                        // instance with IBBorderlessButtonStyle.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            ContextMenuButtonVisualStateGroup
                        }
                    }
                }
            };


            // Built the same way as the other container styles, for the variant that also drives
            // the ShadowEffect.
            IBButtonStyle = new Style(typeof(FrameButtonContainer))
            {
                Setters =
                {
                    new Setter
                    {
                        // Installs IBButtonVisualStateGroup as the single group in the list.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            IBButtonVisualStateGroup
                        }
                    }
                }
            };


            // Targets the custom Button, while its states also set
            // FrameButtonContainer.OverlayOpacity.
            TextButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        // Installs TextButtonVisualStateGroup, the flat look whose enabled states
                        // differ only in overlay opacity.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            TextButtonVisualStateGroup
                        }
                    }
                }
            };

            // The last style built; like TextButtonStyle it targets the custom Button.
            OutlinedStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter
                    {
                        // Installs OutlinedButtonVisualStateGroup, whose states all keep the
                        // Colors.Disabled border and the padding of 10 left and right.
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList()
                        {
                            OutlinedButtonVisualStateGroup
                        }
                    }
                }
            };
        }
    }
}
