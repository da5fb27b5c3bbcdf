/*
 * Tests for the UI controls: a DragManipulator on a card inside a fresh UIDocument root, controls
 * built from inline UXML attributes, FillBar clamping and class swaps, and VolumeRow's percentage
 * readout. xUnit runs the constructor for every test, and it resets FrameRunner, builds the root,
 * offsets the card to (10, 0) and counts drag events in the fields. Each test therefore starts
 * from that state with zero counts and no drop.
 */
using System.Linq;
using TorneMex.UI.Controls;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace TorneMex.Tests.UI
{
    public class ControlsTests
    {
        private readonly VisualElement _root;
        private readonly VisualElement _card = new();
        private readonly DragManipulator _drag = new();
        private int _started, _cancelled;
        private Vector2? _dropped;

        public ControlsTests()
        {
            FrameRunner.Reset();
            _root = UiKit.NewRoot();
            _root.Add(_card);
            _card.style.translate = new Translate(10f, 0f);
            _card.AddManipulator(_drag);
            _drag.DragStarted += () => _started++;
            _drag.Dropped += p => _dropped = p;
            _drag.Cancelled += () => _cancelled++;
        }

        /// <summary>
        /// Builds a pointer event of type T at (x, y) on pointer 1 and sends it to the card; button
        /// 0 is the primary button and 1 the right one.
        /// </summary>
        private void Send<T>(float x, float y, int button = 0) where T : PointerEventBase<T>, new() =>
            _card.SendEvent(new T { position = new Vector3(x, y), button = button, pointerId = 1 });

        /// <summary>
        /// Reads the card's translate back as a Vector2; before any drag it is (10, 0), set in the
        /// constructor.
        /// </summary>
        private Vector2 Translation => new(_card.style.translate.value.x.value, _card.style.translate.value.y.value);

        [Fact]
        public void Drag_moves_the_element_and_drop_reports_the_position()
        {
            Send<PointerDownEvent>(100, 100);
            Send<PointerMoveEvent>(130, 90);
            // The move is (+30, -10) from the press point, added to the starting (10, 0): (40,
            // -10).
            Assert.Equal(new Vector2(40, -10), Translation);
            Send<PointerUpEvent>(130, 90);
            Assert.Equal((1, 0), (_started, _cancelled));
            Assert.Equal(new Vector2(130, 90), _dropped);
            // A drop leaves the card where it was dragged, reports the pointer position rather
            // than the translation, and releases the capture on pointer 1.
            Assert.Equal(new Vector2(40, -10), Translation);
            Assert.False(_card.HasPointerCapture(1));
        }

        [Fact]
        public void Right_click_or_Cancel_snaps_back_a_system_cancel_keeps_the_place()
        {
            // A right-button press does not start a drag.
            Send<PointerDownEvent>(0, 0, button: 1);
            Assert.Equal(0, _started);

            Send<PointerDownEvent>(0, 0);
            Send<PointerMoveEvent>(50, 50);
            // A right press during a drag cancels it and snaps the card back to (10, 0).
            Send<PointerDownEvent>(50, 50, button: 1);
            Assert.Equal(new Vector2(10, 0), Translation);

            Send<PointerDownEvent>(0, 0);
            Send<PointerMoveEvent>(5, 5);
            // Calling Cancel from code also snaps back.
            _drag.Cancel();
            Assert.Equal(new Vector2(10, 0), Translation);

            Send<PointerDownEvent>(0, 0);
            Send<PointerMoveEvent>(5, 5);
            // A system PointerCancelEvent keeps the moved place, (10 + 5, 0 + 5) = (15, 5), and
            // the move at (9, 9) after it no longer moves the card.
            Send<PointerCancelEvent>(5, 5);
            Send<PointerMoveEvent>(9, 9);
            Assert.Equal(new Vector2(15, 5), Translation);
            // Three drags were started (after the first press at (0, 0), the second and the third)
            // and each was cancelled, so no drop was reported.
            Assert.Equal((3, 3), (_started, _cancelled));
            Assert.Null(_dropped);
        }

        [Fact]
        public void Controls_are_built_from_uxml_with_their_attributes()
        {
            // Controls are named by their full type name, ModalRivets by its bare name;
            // Instantiate builds the tree the queries below search.
            VisualElement view = UiKit.Uxml(
                "<TorneMex.UI.Controls.FillBar name='hp' progress='0.4' fill-class='fill--hp' vertical='true' />" +
                "<TorneMex.UI.Controls.VolumeRow id='music' label='MUSIC' value='0.3' />" +
                "<TorneMex.UI.Controls.KeybindRow label='DASH' rebind-name='rebind-dash' rebind-text='SET'>" +
                "<ui:Label name='key' text='SPACE' /></TorneMex.UI.Controls.KeybindRow>" +
                "<TorneMex.UI.Controls.BackBar text='RETURN' />" +
                "<ModalRivets />").Instantiate();

            var hp = view.Q<FillBar>("hp");
            Assert.Equal(0.4f, hp.Progress);
            Assert.True(hp.ClassListContains("progress-bar--vertical"));
            Assert.True(hp.Q("bar-fill").ClassListContains("fill--hp"));
            Assert.Equal("MUSIC", view.Q<VolumeRow>().LabelText);
            // Set before the row is on a panel, where the slider sends no change event.
            Assert.Equal("30%", view.Q<Label>("label-music-value").text);
            Assert.Equal(0.3f, view.Q<Slider>("slider-music").value);
            var keys = view.Q<KeybindRow>();
            // childCount counts the row's content container, which holds the one added Label,
            // while hierarchy.childCount counts the row's own two children; the button text comes
            // from rebind-text.
            Assert.Equal((1, 2, "SET"), (keys.childCount, keys.hierarchy.childCount, keys.Q<Button>("rebind-dash").text));
            Assert.True(keys.Q("key").parent.ClassListContains("keybind__keys"));
            Assert.Equal("RETURN", view.Q<BackBar>().Q<Button>("btn-back").text);
            var rivets = view.Q<ModalRivets>();
            // ModalRivets creates four rivet children, each ignoring picking so it takes no
            // pointer input.
            Assert.Equal(4, rivets.Children().Count(r => r.ClassListContains("modal__rivet") && r.pickingMode == PickingMode.Ignore));
        }

        [Fact]
        public void FillBar_clamps_scales_one_axis_and_swaps_its_fill_class()
        {
            var bar = new FillBar { FillClass = "fill--hp" };
            // A negative progress is clamped to 0.
            bar.SetProgress(-0.2f);
            Assert.Equal(0f, bar.Progress);
            bar.SetProgress(0.25f);
            VisualElement fill = bar.Q("bar-fill");
            // A horizontal bar scales only x by the progress; setting Vertical moves the 0.25 to y
            // and restores x to 1.
            Assert.Equal(new Vector3(0.25f, 1f, 1f), fill.style.scale.value.value);
            bar.Vertical = true;
            Assert.Equal(new Vector3(1f, 0.25f, 1f), fill.style.scale.value.value);
            bar.SetFillClass("fill--xp");
            // SetFillClass removes the previous fill class as it adds the new one.
            Assert.Equal((false, true), (fill.ClassListContains("fill--hp"), fill.ClassListContains("fill--xp")));
        }

        [Fact]
        public void VolumeRow_readout_follows_its_value_truncated_and_after_a_reattach()
        {
            // Unlike the UXML case, this row is put on a panel, so the readout is driven by slider
            // changes.
            var row = new VolumeRow { Id = "sfx" };
            _root.Add(row);
            Label readout = row.Q<Label>("label-sfx-value");
            row.Value = 0.999f;
            // 0.999 shows as 99%, truncated rather than rounded up to 100%.
            Assert.Equal("99%", readout.text);
            row.Value = 1f;
            Assert.Equal("100%", readout.text);

            // After a remove and re-add, moving the slider still updates the readout.
            row.RemoveFromHierarchy();
            _root.Add(row);
            row.Q<Slider>().value = 0.5f;
            Assert.Equal("50%", readout.text);
            row.Id = "";
            // The readout's name is built from Id, so an empty Id leaves an empty name.
            Assert.Equal("", readout.name);
        }
    }
}
